using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Labs.Games.RGC.AI;
using Labs.Games.RGC.Entity;

namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// A slow carrier high over the planet that releases its landers one by one through the
    /// lander renderer. Its landers bring the pods they snatch back up to it.
    /// </summary>
    public class MotherShip : GameEntity
    {
        /* ------------------------------------------------- */
        #region Constants
        private const float SPEED = 0.004f;
        private const float TURN_RATE = 0.1f;
        #endregion
        /* ------------------------------------------------- */
        #region Member Variables
        private float heading;
        private double releaseDelay;
        private int landersLeft;
        #endregion
        /* ------------------------------------------------- */
        #region Properties
        /// <summary>
        /// Life left; zero or less takes the mothership out.
        /// </summary>
        public double Life { get; set; }
        public Model MotherShipModel { get; set; }
        #endregion
        /* ------------------------------------------------- */
        #region Initialisation
        public MotherShip(RailGunCharlie rgc)
            : base(rgc)
        {
        }

        /// <summary>
        /// Brings the mothership in high over a surface position with 4 + 4 × difficulty landers
        /// aboard. Life is 60 × difficulty, truncated, and at least 1.
        /// </summary>
        public void Reset(Vector2 positionXY, Planetoid planet)
        {
            Enabled = true;
            Visible = true;
            AssociatedPlanetoid = planet;
            PositionXY = positionXY;
            PositionXYAcceleration = Vector2.Zero;
            heading = (float)RGC.Rnd.NextDouble() * MathHelper.TwoPi;
            Orientation = Vector3.Zero;
            Altitude = 3500.0f;
            Scale = Vector3.One * 40.0f;
            BoundingSphereRadius = 800.0f;
            Life = Math.Max(1, (int)(60.0f * RGC.LevelManager.LevelDifficulty));
            Score = 1000;
            landersLeft = 4 + (int)(4.0f * RGC.LevelManager.LevelDifficulty);
            releaseDelay = 3.0;
            EnemyBehaviour.Place(this, BoundingSphereRadius);
        }
        #endregion
        /* ------------------------------------------------- */
        #region Game Loop
        public override void UpdateGameEntity(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Drifts on a slowly wandering heading while the hull turns about its axis.
            heading = EnemyBehaviour.TurnTowards(heading, heading + (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 0.1), TURN_RATE, elapsed);
            PositionXYAcceleration = EnemyBehaviour.GetVelocity(heading, SPEED);
            MovePositionXY(elapsed);
            Orientation.Y += 0.2f * elapsed;
            EnemyBehaviour.Place(this, BoundingSphereRadius);
            EnemyBehaviour.CastShadow(this, 50.0f);

            // A full lander pool leaves the lander aboard until the next try.
            releaseDelay -= elapsed;
            if (releaseDelay < 0 && landersLeft > 0)
            {
                Lander lander = RGC.LanderRenderer.SpawnLander(PositionXY, this);
                if (lander != null)
                {
                    lander.Altitude = Altitude - 200.0f;
                    landersLeft--;
                    RGC.ExplosionRenderer.SpawnCloudExplosionbyIndex(EnemyBehaviour.GetPlanetaryPosition(this), new Vector4(0.5f, 1.0f, 0.5f, 1.0f), 1.0, 20.0f, 9);
                    if (DistanceToPlayer < RGC.VisualDistance)
                    {
                        RGC.SoundManager.PlayCue("pod_free");
                    }
                }
                releaseDelay = Math.Max(2.0, 6.0 - 2.0 * RGC.LevelManager.LevelDifficulty);
            }

            LaserBolt bolt;
            double damage = EnemyBehaviour.TakeHits(this, out bolt);
            if (damage > 0)
            {
                Life -= damage;
                EnemyBehaviour.ResolveHit(this, bolt, Life, 3.0f);
            }

            base.UpdateGameEntity(gameTime);
        }

        public override void DrawGameEntity(GameTime gameTime)
        {
            RGC.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            RGC.GraphicsDevice.RenderState.DepthBufferEnable = true;
            RGC.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            EnemyBehaviour.DrawPart(this, MotherShipModel, Matrix.Identity);
            base.DrawGameEntity(gameTime);
        }
        #endregion
    }
}
