using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Labs.Games.RGC.Entity;
using Labs.Games.RGC.Entity.WeaponEffects;
using Labs.Games.RGC.Helper;

namespace Labs.Games.RGC.AI
{
    /// <summary>
    /// What the beetles, bombers, landers and motherships do alike: steer over the planet's
    /// PositionXY surface, take the player's bolts and smart bombs, and burst when they die.
    /// Headings follow the swarmers' convention: the velocity is (speed, 0) turned by the heading
    /// about Z and scaled by (1, -4), so that a PositionXY unit of Y, a quarter of the angle of a
    /// unit of X, is crossed at about the same speed.
    /// </summary>
    public static class EnemyBehaviour
    {
        /* ------------------------------------------------- */
        #region Constants
        /// <summary>
        /// Life one of the player's laser bolts takes.
        /// </summary>
        public const double BOLT_DAMAGE = 1.0;
        /// <summary>
        /// Life a smart bomb's plasma sphere takes every frame it holds the entity's centre, as it
        /// does from gyros, swarmers and winkles.
        /// </summary>
        public const double SMART_BOMB_DAMAGE = 50.0;
        #endregion
        /* ------------------------------------------------- */
        #region Steering

        /// <summary>
        /// The shortest PositionXY step from one point to another: X wraps at 0 and 1, so a step
        /// of more than half the planet is taken the other way round.
        /// </summary>
        public static Vector2 GetOffset(Vector2 from, Vector2 to)
        {
            Vector2 offset = to - from;
            if (offset.X > 0.5f)
            {
                offset.X -= 1.0f;
            }
            else if (offset.X < -0.5f)
            {
                offset.X += 1.0f;
            }
            return offset;
        }

        /// <summary>
        /// Heading (0..2π) that moves an entity at 'from' towards 'to' along the shortest way.
        /// </summary>
        public static float GetHeading(Vector2 from, Vector2 to)
        {
            Vector2 offset = GetOffset(from, to);
            float heading = GameEntity.TWO_PI - VectorMath.GetOrientation(0f, 0f, offset.X, offset.Y);
            if (heading >= GameEntity.TWO_PI)
            {
                heading -= GameEntity.TWO_PI;
            }
            return heading;
        }

        /// <summary>
        /// Turns a heading towards a target heading the shorter way round, by at most turnRate
        /// radians per second. The result stays in 0..2π.
        /// </summary>
        public static float TurnTowards(float heading, float targetHeading, float turnRate, float elapsedSeconds)
        {
            float difference = targetHeading - heading;
            while (difference > MathHelper.Pi)
            {
                difference -= MathHelper.TwoPi;
            }
            while (difference < -MathHelper.Pi)
            {
                difference += MathHelper.TwoPi;
            }

            float step = turnRate * elapsedSeconds;
            if (difference > step)
            {
                difference = step;
            }
            else if (difference < -step)
            {
                difference = -step;
            }

            heading += difference;
            if (heading < 0f)
            {
                heading += MathHelper.TwoPi;
            }
            else if (heading >= MathHelper.TwoPi)
            {
                heading -= MathHelper.TwoPi;
            }
            return heading;
        }

        /// <summary>
        /// PositionXY velocity (units per second) for a heading and a speed in X units per second.
        /// </summary>
        public static Vector2 GetVelocity(float heading, float speed)
        {
            return Vector2.Transform(new Vector2(speed, 0f), Matrix.CreateRotationZ(heading)) * new Vector2(1f, -4f);
        }

        #endregion
        /* ------------------------------------------------- */
        #region Placement

        /// <summary>
        /// Translate, orient, then take the absolute position, and only then rebuild the bounding
        /// sphere, so this frame's hit tests use the new position (the order Gyro keeps).
        /// </summary>
        public static void Place(GameEntity ge, float boundingSphereRadius)
        {
            ge.TranslatePositionXY();
            ge.CalculateOrientationToPlanet();
            ge.CalculateAbsolutePosition();
            ge.BoundingSphere = new BoundingSphere(ge.AbsolutePosition, boundingSphereRadius);
        }

        /// <summary>
        /// Hands a shadow of the given scale to the shadow renderer while the entity is within
        /// visual distance; the entity's own scale is put back straight afterwards.
        /// </summary>
        public static void CastShadow(GameEntity ge, float shadowScale)
        {
            if (ge.DistanceToPlayer < ge.RGC.VisualDistance)
            {
                Vector3 scale = ge.Scale;
                ge.Scale = Vector3.One * shadowScale;
                ge.CalculateSurfaceOrientationToPlanet();
                ge.Scale = scale;
                ge.AddShadow(ge.SurfaceOrientationToPlanet);
            }
        }

        /// <summary>
        /// The entity's position relative to the planet centre, the frame laser bolts and
        /// explosions are spawned in.
        /// </summary>
        public static Vector3 GetPlanetaryPosition(GameEntity ge)
        {
            return ge.AbsolutePosition - ge.AssociatedPlanetoid.Position;
        }

        /// <summary>
        /// Fires a laser bolt from a planet-relative point at the player, aimed just below the
        /// player's centre as the swarmers and noxin guns aim.
        /// </summary>
        public static void FireAtPlayer(GameEntity ge, Vector3 start)
        {
            ge.RGC.NoxinLaserBoltRenderer.SpawnLaserBolt(start, ge.RGC.PlayerRailGun.PlanetaryPosition * 0.995f);
        }

        #endregion
        /* ------------------------------------------------- */
        #region Damage

        /// <summary>
        /// Life the entity loses this frame: one BOLT_DAMAGE for every live player bolt inside its
        /// bounding sphere (each bolt is marked as collided, so it counts once) and SMART_BOMB_DAMAGE
        /// for every plasma sphere holding its centre. hitBolt is the last bolt that hit, or null.
        /// </summary>
        public static double TakeHits(GameEntity ge, out LaserBolt hitBolt)
        {
            double damage = 0.0;
            hitBolt = null;

            foreach (LaserBolt lb in ge.RGC.PlayerRailGun.LaserBolts)
            {
                if (lb.Enabled && !lb.HasCollided)
                {
                    if (ge.BoundingSphere.Contains(lb.AbsolutePosition) == ContainmentType.Contains)
                    {
                        lb.HasCollided = true;
                        hitBolt = lb;
                        damage += BOLT_DAMAGE;
                    }
                }
            }

            if (ge.RGC.SmartBombRenderer.StuffToDraw)
            {
                foreach (PlasmaSphereEntity ps in ge.RGC.SmartBombRenderer.PlasmaSpheres)
                {
                    if (ps.BoundingSphere.Contains(ge.AbsolutePosition) == ContainmentType.Contains)
                    {
                        damage += SMART_BOMB_DAMAGE;
                    }
                }
            }
            return damage;
        }

        /// <summary>
        /// Sparks and a small green-yellow puff where a bolt struck, with the hit sound.
        /// </summary>
        public static void FlakHit(GameEntity ge, LaserBolt lb)
        {
            float scale = 10.0f + (float)ge.RGC.Rnd.NextDouble() * 5.0f;
            ge.RGC.ExplosionRenderer.SpawnCloudExplosionbyIndex(lb.Position, new Vector4(0.0f, 0.5f, 0.1f, 1.0f), 0.25, scale, 1);
            ge.RGC.ExplosionRenderer.SpawnCloudExplosionbyIndex(lb.Position, new Vector4(0.8f, 1.0f, 0.1f, 1.0f), 0.25, scale * 0.75f, 1);
            ge.RGC.SoundManager.PlayCue("flak_hit");
        }

        /// <summary>
        /// Credits the entity's score and bursts it: ash sparks, a disk now and then, grey smoke
        /// and a glow tinted by the sky, all scaled by size (1 for a lander, 3 for a mothership).
        /// </summary>
        public static void Kaboom(GameEntity ge, float size)
        {
            RailGunCharlie rgc = ge.RGC;
            rgc.ScoreManager.AddDifficultyAdjustedScore(ge.Score);

            Vector3 pos = GetPlanetaryPosition(ge);
            int sparks = (int)((16 + rgc.Rnd.Next(16)) * size);
            for (int i = 0; i < sparks; i++)
            {
                rgc.NoxinThrustSpriteRenderer.SpawnThrustSpriteAttenuateAcceleration(pos, 10.0f);
            }

            float grey = 0.2f + (float)rgc.Rnd.NextDouble() * 0.5f;
            if (rgc.Rnd.Next(3) == 1)
            {
                rgc.ExplosionRenderer.SpawnDiskExplosion(pos, 20.0f * size);
            }
            rgc.ExplosionRenderer.SpawnCloudExplosion(pos, new Vector4(grey, grey, grey, 1.0f) * rgc.Planet.SkyColourVivid, 3.0, 25.0f * size);
            rgc.ExplosionRenderer.SpawnCloudExplosion(pos, new Vector4(grey * 0.4f, grey * 0.4f, grey * 0.4f, 1.0f) * rgc.Planet.SkyColourVivid, 3.0, 20.0f * size);
            rgc.ExplosionRenderer.SpawnCloudExplosionbyIndex(pos, new Vector4(1.0f, 1.0f, grey, 1.0f) * rgc.Planet.SkyColourVivid, 1.0, 15.0f * size, 8);

            if (size > 1.0f)
            {
                rgc.SoundManager.PlayCue("Large Explosion");
            }
            else
            {
                rgc.SoundManager.PlayCue("Medium Explosion");
            }
        }

        /// <summary>
        /// What a hit leaves: with life left, a flak puff where the bolt struck (none for a smart
        /// bomb); with none, the burst with its score, and the entity is taken out. Returns true
        /// when it died.
        /// </summary>
        public static bool ResolveHit(GameEntity ge, LaserBolt bolt, double lifeLeft, float size)
        {
            if (lifeLeft > 0)
            {
                if (bolt != null)
                {
                    FlakHit(ge, bolt);
                }
                return false;
            }
            Kaboom(ge, size);
            ge.Enabled = false;
            ge.Visible = false;
            return true;
        }

        #endregion
        /* ------------------------------------------------- */
        #region Drawing

        /// <summary>
        /// Draws one model of an entity, placed by 'local' in the entity's own frame. The entity's
        /// position is taken out of the world matrix and handed to Render.DrawModel as its
        /// position, which adds it back and lights the part along it, from the planet centre.
        /// </summary>
        public static void DrawPart(GameEntity ge, Model model, Matrix local)
        {
            Render.DrawModel(ge.RGC, model, local * ge.OrientationToPlanet * Matrix.CreateTranslation(-ge.AbsolutePosition), ge.AbsolutePosition);
        }

        /// <summary>
        /// Draws an engine flame flickering along its length, double-sided and without depth
        /// writes so it hides nothing behind it; culling and depth writes are put back afterwards.
        /// </summary>
        public static void DrawThrust(GameEntity ge, Model thrustModel, Matrix local)
        {
            GraphicsDevice device = ge.RGC.GraphicsDevice;
            device.RenderState.CullMode = CullMode.None;
            device.RenderState.DepthBufferWriteEnable = false;
            device.RenderState.DepthBufferEnable = true;

            DrawPart(ge, thrustModel, Matrix.CreateScale(1.0f, 1.0f, 1.0f + (float)ge.RGC.Rnd.NextDouble() * 0.25f) * local);

            device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            device.RenderState.DepthBufferWriteEnable = true;
        }

        #endregion
    }
}
