using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Labs.Games.RGC.AI;
using Labs.Games.RGC.Entity;

namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// A high flier that weaves across the planet and, once the player is near, banks round to
    /// follow. It carries the NoxinGun its renderer gives it; that gun is not aimed at the player
    /// on its own, so the bomber fires it whenever the player is within half the visual distance.
    /// </summary>
    public class Bomber : GameEntity
    {
        /* ------------------------------------------------- */
        #region Constants
        private const float SPEED = 0.012f;
        private const float TURN_RATE = 0.3f;
        #endregion
        /* ------------------------------------------------- */
        #region Member Variables
        public enum Types { Standard };
        private float heading;
        private float cruiseAltitude;
        private double weavePhase;
        private double fireDelay;
        private double nextThrustSprite;
        #endregion
        /* ------------------------------------------------- */
        #region Properties
        public Types Type { get; set; }
        /// <summary>
        /// Life left; zero or less takes the bomber out.
        /// </summary>
        public double Life { get; set; }
        public Model BomberModel { get; set; }
        public Model ThrustModel { get; set; }
        /// <summary>
        /// The bomber's gun, or null when the gun pool was empty and it flies unarmed.
        /// </summary>
        public NoxinGun NoxinGun { get; set; }
        #endregion
        /* ------------------------------------------------- */
        #region Initialisation
        public Bomber(RailGunCharlie rgc, Types type)
            : base(rgc)
        {
            Type = type;
        }

        /// <summary>
        /// Starts the bomber at a surface position on a random heading and cruise height. Life is
        /// 12 × difficulty, truncated, and at least 1.
        /// </summary>
        public void Reset(Vector2 positionXY, Planetoid planet)
        {
            Enabled = true;
            Visible = true;
            AssociatedPlanetoid = planet;
            PositionXY = positionXY;
            PositionXYAcceleration = Vector2.Zero;
            heading = (float)RGC.Rnd.NextDouble() * MathHelper.TwoPi;
            weavePhase = RGC.Rnd.NextDouble() * MathHelper.TwoPi;
            Orientation = new Vector3(0f, heading, 0f);
            cruiseAltitude = 1200.0f + RGC.Rnd.Next(600);
            Altitude = cruiseAltitude;
            Scale = Vector3.One * 15.0f;
            BoundingSphereRadius = 300.0f;
            Life = Math.Max(1, (int)(12.0f * RGC.LevelManager.LevelDifficulty));
            Score = 250;
            fireDelay = 2.0;
            EnemyBehaviour.Place(this, BoundingSphereRadius);
        }
        #endregion
        /* ------------------------------------------------- */
        #region Game Loop
        public override void UpdateGameEntity(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            double t = gameTime.TotalGameTime.TotalSeconds + weavePhase;

            // Near the player it banks round to follow; elsewhere it weaves about its heading.
            if (DistanceToPlayer < RGC.VisualDistance * 1.5f)
            {
                heading = EnemyBehaviour.TurnTowards(heading, EnemyBehaviour.GetHeading(PositionXY, RGC.PlayerRailGun.PositionXY), TURN_RATE, elapsed);
            }
            else
            {
                heading = EnemyBehaviour.TurnTowards(heading, heading + (float)Math.Sin(t * 0.5) * 0.5f, TURN_RATE, elapsed);
            }

            PositionXYAcceleration = EnemyBehaviour.GetVelocity(heading, SPEED);
            MovePositionXY(elapsed);
            Altitude = cruiseAltitude + 150.0f * (float)Math.Sin(t);
            Orientation = new Vector3(0f, heading, (float)Math.Sin(t * 0.5) * 0.3f);

            EnemyBehaviour.Place(this, BoundingSphereRadius);
            EnemyBehaviour.CastShadow(this, 20.0f);

            if (DistanceToPlayer < RGC.VisualDistance)
            {
                nextThrustSprite -= elapsed;
                if (nextThrustSprite < 0)
                {
                    // Exhaust from the tail, four model units behind the centre.
                    RGC.NoxinThrustSpriteRenderer.SpawnThrustSprite(Vector3.Transform(new Vector3(0f, 0f, 4.0f), OrientationToPlanet) - AssociatedPlanetoid.Position);
                    nextThrustSprite = 0.05;
                }
            }

            // The gun's own delay is not used: from difficulty 1.2 it is zero or less every frame.
            // The bomber keeps its own, never under half a second.
            fireDelay -= elapsed;
            if (NoxinGun != null && NoxinGun.Enabled && fireDelay < 0)
            {
                if (DistanceToPlayer < RGC.VisualDistance * 0.5f)
                {
                    // The muzzle is taken from this frame's orientation; the gun itself follows
                    // only when its renderer updates it.
                    Vector3 muzzle = Vector3.Transform(Vector3.Zero, NoxinGun.OffsetMatrix * OrientationToPlanet) - AssociatedPlanetoid.Position;
                    NoxinGun.FireGun(muzzle, RGC.PlayerRailGun.PlanetaryPosition * 0.995f);
                }
                fireDelay = Math.Max(0.5, 1.0 + RGC.Rnd.NextDouble() * 2.0 * (1.5 - RGC.LevelManager.LevelDifficulty));
            }

            LaserBolt bolt;
            double damage = EnemyBehaviour.TakeHits(this, out bolt);
            if (damage > 0)
            {
                Life -= damage;
                // The gun goes back to the pool with its bomber, so a respawned bomber does not
                // carry two.
                if (EnemyBehaviour.ResolveHit(this, bolt, Life, 1.5f) && NoxinGun != null)
                {
                    NoxinGun.Enabled = false;
                    NoxinGun.Visible = false;
                    NoxinGun = null;
                }
            }

            base.UpdateGameEntity(gameTime);
        }

        /// <summary>
        /// The bomber and its flickering exhaust; the gun is drawn by its own renderer.
        /// </summary>
        public override void DrawGameEntity(GameTime gameTime)
        {
            RGC.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            RGC.GraphicsDevice.RenderState.DepthBufferEnable = true;
            EnemyBehaviour.DrawPart(this, BomberModel, Matrix.Identity);
            EnemyBehaviour.DrawThrust(this, ThrustModel, Matrix.CreateTranslation(0f, 0f, 4.0f));
            base.DrawGameEntity(gameTime);
        }
        #endregion
    }
}
