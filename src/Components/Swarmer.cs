/*
 * An enemy that each frame picks a target, steers and speeds towards it over the planet's unit XY
 * surface coordinates, and bobs in altitude on a sine wave. It also fires laser bolts at the
 * player on a random timer and takes damage from the player's bolts and plasma spheres.
 * UpdateGameEntity runs this in a fixed order: steering updates Orientation and speed, and the
 * acceleration is then built from them. The position is then moved and turned into planet angles
 * and a world position before the bounding sphere for hits and overlap pushes is rebuilt. Reset
 * must run before a swarmer is used, because the constructor stores only its type. Kaboom adds the
 * score and spawns the death effects.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Labs.Games.RGC.Entity;
using Labs.Games.RGC.Helper;
using Labs.Games.RGC.Entity.WeaponEffects;

namespace Labs.Games.RGC.Components
{
    public class Swarmer : GameEntity
    {
        public bool IsTargetingPlayer { get; set; }
        /// <summary>
        /// Fallback target, used when the player is beyond the visual distance; if it is null, the
        /// swarmer keeps steering at the player's rail gun.
        /// </summary>
        public GameEntity PassiveTarget { get; set; }
        public enum Types
        {
            Standard
        }

        private double startLife;
        private double life;
        /// <summary>
        /// The setter writes both the current and the starting value, so each Life -= n below also
        /// moves startLife.
        /// </summary>
        public double Life
        {
            get { return life; }
            set { startLife = value; life = startLife; }
        }
        private double angleToTarget;
        private float speed;
        private float lastTargetLength;

        public Types Type { get; set; }

        private double nextFireTime;
        private double wavePhase;

        public Swarmer(RailGunCharlie rgc, Types type)
            : base(rgc)
        {
            this.Type = type;

        }

        public override void UpdateGameEntity(GameTime gameTime)
        {
            float timeFraction = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // A life below zero left from an earlier frame hides and stops the swarmer, yet
            // base.UpdateGameEntity still runs for it this frame.
            if (this.life < 0)
            {
                this.Enabled = false;
                this.Visible = false;
            }
            else
            {

                // IsTargetingPlayer is recomputed every frame, so a value set from outside lasts
                // only until the next update.
                if (DistanceToPlayer < RGC.VisualDistance)
                {
                    IsTargetingPlayer = true;
                }
                else
                {
                    IsTargetingPlayer = false;
                }

                GameEntity target = this.RGC.PlayerRailGun.RailGunGameEntity;
                if (!IsTargetingPlayer && PassiveTarget != null)
                {
                    target = PassiveTarget;
                }

                // Steering must come first, because the acceleration below is built from the
                // Orientation.Y and speed it has just updated.
                AdjustFlyingDirection(target, timeFraction);


                Vector2 acceleration = Vector2.Transform(new Vector2(speed, 0), Matrix.CreateRotationZ(Orientation.Y));
                // The rotated vector has length speed, and its Y is negated and quadrupled before
                // the frame-time scaling; for example, speed 1 heading at π/2 gives (0, -4) times
                // the frame time.
                PositionXYAcceleration = acceleration * new Vector2(1, -4) * timeFraction;

                float wave = (float)Math.Sin(wavePhase + gameTime.TotalGameTime.TotalSeconds);

                // Altitude swings 200 either side of 300, or of the target's altitude when that is
                // higher; a target at 500 gives 300 to 700. wavePhase is random per swarmer, so a
                // group bobs out of step.
                float baseAltitude = 300f;
                if (target.Altitude > 300f)
                {
                    baseAltitude = target.Altitude;
                }

                Altitude = baseAltitude + (200f * wave);

                MovePositionXY(timeFraction);

                TranslatePositionXY();

                CalculateOrientationToPlanet();

                this.CalculateAbsolutePosition();

                this.BoundingSphere = new BoundingSphere(AbsolutePosition, 200f);

                // The flag is cleared only after this frame's move and is set again by the beetle
                // and bomber pushes below, so a push reverses the swarmer on its next move.
                ReverseXYAcceleration = false;
                if (nextFireTime < gameTime.TotalGameTime.TotalSeconds)
                {
                    // The next shot is due 0 to 1 second later plus 4*(1 - difficulty) seconds,
                    // which is 2 to 3 seconds at difficulty 0.5. The timer resets even when no
                    // bolt is fired.
                    nextFireTime = gameTime.TotalGameTime.TotalSeconds + RGC.Rnd.NextDouble() + (4d * (1f - RGC.LevelManager.LevelDifficulty));
                    // A shot needs the player within 60% of the visual distance and Rnd.Next(100)
                    // under 80*difficulty; at difficulty 0.5 only draws 0 to 39 pass, a 40%
                    // chance.
                    if ((DistanceToPlayer < (RGC.VisualDistance * 0.6f)) && (RGC.Rnd.Next(100) < (80f * RGC.LevelManager.LevelDifficulty)))
                    {
                        // Both ends are made relative to the associated planetoid's centre, and
                        // the aim point is pulled 0.5% of the way from the player's rail gun
                        // towards that centre.
                        RGC.NoxinLaserBoltRenderer.SpawnLaserBolt(AbsolutePosition - AssociatedPlanetoid.Position, (RGC.PlayerRailGun.AbsolutePosition - AssociatedPlanetoid.Position) * 0.995f);
                    }
                }
                // Each enabled player bolt inside the 200-unit sphere costs one life and is
                // flagged as collided; death here needs life at or below zero.
                foreach (Entity.LaserBolt lb in RGC.PlayerRailGun.LaserBolts)
                {
                    if (lb.Enabled)
                    {
                        if (this.BoundingSphere.Contains(lb.AbsolutePosition) == ContainmentType.Contains)
                        {
                            Life -= 1;
                            lb.HasCollided = true;
                            RGC.SoundManager.PlayCue("flak_hit");
                            if (Life <= 0)
                            {
                                Kaboom(lb);
                                this.Enabled = false;
                                this.Visible = false;
                                // Returning skips the remaining pushes and base.UpdateGameEntity
                                // for this frame.
                                return;
                            }
                        }
                    }
                }
                // Overlapping swarmers are both pushed apart and this swarmer's acceleration is
                // zeroed. Beetles and bombers move only this swarmer and flip its next move. Rocks
                // move only this swarmer and zero its acceleration.
                foreach (GameEntity swarm in this.RGC.NoxinSwarmerRenderer.EnabledSwarmers)
                {
                    if ((swarm != this) && (swarm.Enabled))
                    {
                        if (GameEntityStandard.ImperviousAdjustment(this, swarm))
                        {
                            PositionXYAcceleration = Vector2.Zero;
                        }
                    }
                }
                foreach (GameEntity beetle in this.RGC.BeetleRenderer.Beetles)
                {
                    if ((beetle != this) && (beetle.Enabled))
                    {
                        if (GameEntityStandard.ImperviousAdjustment(this, beetle, false))
                        {
                            ReverseXYAcceleration = true;
                        }
                    }
                }
                foreach (GameEntity bomber in this.RGC.BomberRenderer.EnabledGameEntities)
                {
                    if ((bomber != this) && (bomber.Enabled))
                    {
                        if (GameEntityStandard.ImperviousAdjustment(this, bomber, false))
                        {
                            ReverseXYAcceleration = true;
                        }
                    }
                }
                foreach (GameEntity rock in this.RGC.RockPillarRenderer.VisibleRocks)
                {
                    if ((rock != this) && (rock.Enabled))
                    {
                        if (GameEntityStandard.ImperviousAdjustment(this, rock, false))
                        {
                            PositionXYAcceleration = Vector2.Zero;
                        }
                    }
                }
                // Plasma spheres are checked only while the smart bomb renderer has something to
                // draw. Each sphere that contains the swarmer's position costs 50 life, and death
                // here needs the result to drop below zero.
                if (RGC.SmartBombRenderer.StuffToDraw)
                {
                    foreach (Entity.WeaponEffects.PlasmaSphereEntity plas in RGC.SmartBombRenderer.PlasmaSpheres)
                    {
                        if (plas.BoundingSphere.Contains(AbsolutePosition) == ContainmentType.Contains)
                        {
                            Life -= 50;
                            if (Life < 0)
                            {
                                Kaboom(this);
                                this.Enabled = false;
                                this.Visible = false;
                                return;
                            }
                        }
                    }
                }
            }
            base.UpdateGameEntity(gameTime);
        }

        /// <summary>
        /// Adds the swarmer's score, plays a scream on a 1-in-5 draw, sprays 8 to 15 thrust
        /// sprites, and adds a disk explosion on a 1-in-8 draw. It then adds three cloud explosions
        /// tinted by the planet's vivid sky colour. source decides only where the effects appear.
        /// </summary>
        private void Kaboom(Entity.GameEntity source)
        {
            RGC.ScoreManager.AddDifficultyAdjustedScore(this.Score);
            if (RGC.Rnd.Next(5) == 2)
            {
                RGC.SoundManager.PlayCue("AlienScream1");
            }

            // The effect position is relative to the planet centre, for a bolt or the swarmer itself.
            Vector3 effectLocation = source.AbsolutePosition - RGC.Planet.Position;
            int count = 8 + RGC.Rnd.Next(8);
            for (int i = 0; i < count; i++)
            {
                RGC.NoxinThrustSpriteRenderer.SpawnThrustSpriteAttenuateAcceleration(effectLocation, 10f);
            }
            // greyLevel lies between 0.2 and 0.7. The second cloud uses 40% of it for a darker
            // layer, and the third keeps red and green at 1, before the sky tint, for a yellower
            // core.
            float greyLevel = 0.2f + ((float)RGC.Rnd.NextDouble() * 0.5f);

            if (RGC.Rnd.Next(8) == 1)
            {
                RGC.ExplosionRenderer.SpawnDiskExplosion(effectLocation, 10f);
            }

            RGC.ExplosionRenderer.SpawnCloudExplosion(effectLocation, new Vector4(greyLevel, greyLevel, greyLevel, 1)*RGC.Planet.SkyColourVivid, 3.0, 16);
            RGC.ExplosionRenderer.SpawnCloudExplosion(effectLocation, new Vector4(greyLevel * 0.4f, greyLevel * 0.4f, greyLevel * 0.4f, 1) * RGC.Planet.SkyColourVivid, 3.0, 14);

            RGC.ExplosionRenderer.SpawnCloudExplosionbyIndex(effectLocation, new Vector4(1, 1, greyLevel, 1) * RGC.Planet.SkyColourVivid, 1.0, 8f, 8);
        }

        /// <summary>
        /// Sets angleToTarget from the XY positions and turns towards it. It then ramps speed up by
        /// 0.1 per second to a cap of 1 while the target is beyond the distance threshold, and down
        /// by 0.2 per second to 0 once it is within it.
        /// </summary>
        private void AdjustFlyingDirection(GameEntity target, float timeFraction)
        {
            this.angleToTarget = TWO_PI - VectorMath.GetOrientation(this.PositionXY.X, this.PositionXY.Y, target.PositionXY.X, target.PositionXY.Y);

            if (IsTargetingPlayer)
            {
                // The turn is the angle error divided by the factor, so 0.25 turns eight times
                // faster than 2.0. For example, an error of 0.5 rad over 1/60 s turns about 0.033
                // rad towards the player, against about 0.004 rad towards a passive target.
                Orientation += TurnTowardsTarget(target, timeFraction, 0.25f);
            }
            else
            {
                Orientation += TurnTowardsTarget(target, timeFraction, 2.0f);
            }

            // Both positions are scaled by 1000, so the threshold of 10 means 0.01 in XY units.
            float len = Vector2.Distance(PositionXY * 1000f, target.PositionXY * 1000f);

            if (len > 10)
            {
                // From rest, speed reaches its cap of 1 after 10 seconds of approach, and from the
                // cap it falls back to 0 in 5 seconds once close.
                speed += 0.1f * timeFraction;
                if (speed > 1.0f)
                {
                    speed = 1.0f;
                }
            }
            else
            {
                speed -= 0.2f * timeFraction;
                if (speed < 0.0f)
                {
                    speed = 0.0f;
                }
            }
            lastTargetLength = len;
        }

        /// <summary>
        /// Returns a rotation change with only Y set, proportional to the angle error. ori is
        /// shifted by 2π when the error exceeds π, so the turn takes the shorter way. With a target
        /// angle of 0.1 and an Orientation.Y of 6.2, ori becomes about -0.083 and the turn is
        /// +0.183 rather than -6.1.
        /// </summary>
        private Vector3 TurnTowardsTarget(GameEntity target, float timeFraction, float turningSpeedFactor)
        {
            Vector3 v = Vector3.Zero;

            float ori = Orientation.Y;
            if ((angleToTarget < Orientation.Y) && ((Orientation.Y - angleToTarget) > Math.PI))
            {
                ori = ori - MathHelper.TwoPi;
            }
            if ((angleToTarget > Orientation.Y) && ((angleToTarget - Orientation.Y) > Math.PI))
            {
                ori = ori + MathHelper.TwoPi;
            }

            v.Y += (((float)angleToTarget-ori) / turningSpeedFactor) * timeFraction;

            return v;
        }

        /// <summary>
        /// Brings a pooled swarmer back into play at positionXY on planet with a heading of zero, a
        /// random wave phase and a score of 150. speed, nextFireTime and Altitude keep whatever
        /// values they had.
        /// </summary>
        public void Reset(Vector2 positionXY, Planetoid planet, GameEntity passiveTarget)
        {
            Enabled = true;
            Visible = true;
            PositionXY = positionXY;
            Orientation = Vector3.Zero;
            AssociatedPlanetoid = planet;
            Scale = Vector3.One * 10f;
            wavePhase = RGC.Rnd.NextDouble() * MathHelper.TwoPi;
            PassiveTarget = passiveTarget;
            // Life starts at zero, as for a new swarmer: the first bolt takes it below zero.
            Life = 0;

            Score = 150;
        }

    }
}
