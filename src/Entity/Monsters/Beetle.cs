using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Labs.Games.RGC.AI;
using Labs.Games.RGC.Components;

namespace Labs.Games.RGC.Entity.Monsters
{
    /// <summary>
    /// A heavily armoured crawler. It walks the surface on six legs towards a waypoint of its own,
    /// turns on the player once the player comes within visual distance, hops now and then on its
    /// thruster and fires laser bolts at the player from within half the visual distance.
    /// </summary>
    public class Beetle : GameEntity
    {
        /* ------------------------------------------------- */
        #region Constants
        private const float WALK_SPEED = 0.004f;
        private const float HUNT_SPEED = 0.008f;
        private const float TURN_RATE = 1.0f;
        private const float GRAVITY = 400.0f;
        private const float MUZZLE_HEIGHT = 80.0f;
        #endregion
        /* ------------------------------------------------- */
        #region Member Variables
        private Random rnd;
        private float heading;
        private Vector2 waypoint;
        private double fireDelay;
        private double hopDelay;
        private double nextThrustSprite;
        private float legCycle;
        #endregion
        /* ------------------------------------------------- */
        #region Properties
        /// <summary>
        /// Life left; each player bolt takes one, a smart bomb fifty a frame.
        /// </summary>
        public int Life { get; set; }
        public Model BodyModel { get; set; }
        public Model LegModel { get; set; }
        public Model ThrustModel { get; set; }
        #endregion
        /* ------------------------------------------------- */
        #region Initialisation
        public Beetle(RailGunCharlie rgc)
            : base(rgc)
        {
            rnd = new Random(0);
        }

        /// <summary>
        /// Puts the beetle on the ground at a place, heading and first waypoint drawn from the seed.
        /// The renderer enables it and sets its Life afterwards.
        /// </summary>
        public void Reset(Planetoid planet, int seed)
        {
            rnd = new Random(seed);
            AssociatedPlanetoid = planet;
            PositionXY = new Vector2((float)rnd.NextDouble(), 0.1f + (float)rnd.NextDouble() * 0.8f);
            PositionXYAcceleration = Vector2.Zero;
            waypoint = new Vector2((float)rnd.NextDouble(), 0.1f + (float)rnd.NextDouble() * 0.8f);
            heading = (float)rnd.NextDouble() * MathHelper.TwoPi;
            Orientation = new Vector3(0f, heading, 0f);
            Altitude = 0f;
            AltitudeAccel = 0f;
            Scale = Vector3.One * 20.0f;
            BoundingSphereRadius = 250.0f;
            Score = 1000;
            fireDelay = 2.0 + rnd.NextDouble() * 2.0;
            hopDelay = 3.0 + rnd.NextDouble() * 4.0;
            EnemyBehaviour.Place(this, BoundingSphereRadius);
        }
        #endregion
        /* ------------------------------------------------- */
        #region Game Loop
        public override void UpdateGameEntity(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Within visual distance the player is hunted; otherwise the beetle walks from one
            // waypoint of its own to the next.
            bool hunting = DistanceToPlayer < RGC.VisualDistance;
            Vector2 target = waypoint;
            if (hunting)
            {
                target = RGC.PlayerRailGun.PositionXY;
            }
            else if (EnemyBehaviour.GetOffset(PositionXY, waypoint).Length() < 0.02f)
            {
                waypoint = new Vector2((float)rnd.NextDouble(), 0.1f + (float)rnd.NextDouble() * 0.8f);
            }

            heading = EnemyBehaviour.TurnTowards(heading, EnemyBehaviour.GetHeading(PositionXY, target), TURN_RATE, elapsed);
            float speed = hunting ? HUNT_SPEED : WALK_SPEED;
            PositionXYAcceleration = EnemyBehaviour.GetVelocity(heading, speed);
            MovePositionXY(elapsed);

            // A hop: the thruster lifts it off, gravity brings it back, and it stays on the
            // ground between hops.
            hopDelay -= elapsed;
            if (IsOnGround && hopDelay < 0)
            {
                AltitudeAccel = 200.0f + rnd.Next(150);
                hopDelay = 4.0 + rnd.NextDouble() * 4.0;
            }
            Altitude += AltitudeAccel * elapsed;
            AltitudeAccel -= GRAVITY * elapsed;
            if (Altitude < 0f)
            {
                Altitude = 0f;
                AltitudeAccel = 0f;
            }
            if (IsOnGround)
            {
                legCycle += speed * 2000.0f * elapsed;
            }

            Orientation.Y = heading;
            EnemyBehaviour.Place(this, BoundingSphereRadius);
            EnemyBehaviour.CastShadow(this, 25.0f);

            if (IsThrusting() && DistanceToPlayer < RGC.VisualDistance)
            {
                nextThrustSprite -= elapsed;
                if (nextThrustSprite < 0)
                {
                    RGC.NoxinThrustSpriteRenderer.SpawnThrustSprite(EnemyBehaviour.GetPlanetaryPosition(this));
                    nextThrustSprite = 0.05;
                }
            }

            // The delay shortens with difficulty but never below half a second.
            fireDelay -= elapsed;
            if (fireDelay < 0)
            {
                if (DistanceToPlayer < RGC.VisualDistance * 0.5f)
                {
                    Vector3 muzzle = EnemyBehaviour.GetPlanetaryPosition(this);
                    EnemyBehaviour.FireAtPlayer(this, muzzle + Vector3.Normalize(muzzle) * MUZZLE_HEIGHT);
                }
                fireDelay = Math.Max(0.5, 1.0 + rnd.NextDouble() * 2.0 * (1.5 - RGC.LevelManager.LevelDifficulty));
            }

            LaserBolt bolt;
            double damage = EnemyBehaviour.TakeHits(this, out bolt);
            if (damage > 0)
            {
                Life -= (int)damage;
                EnemyBehaviour.ResolveHit(this, bolt, Life, 2.0f);
            }

            base.UpdateGameEntity(gameTime);
        }

        /// <summary>
        /// The thruster burns while the beetle is rising from a hop.
        /// </summary>
        private bool IsThrusting()
        {
            return AltitudeAccel > 0f;
        }

        /// <summary>
        /// Body, six legs swinging in two alternating sets of three while it walks, and the
        /// thruster flame underneath while it rises.
        /// </summary>
        public override void DrawGameEntity(GameTime gameTime)
        {
            RGC.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            RGC.GraphicsDevice.RenderState.DepthBufferEnable = true;

            EnemyBehaviour.DrawPart(this, BodyModel, Matrix.Identity);

            for (int i = 0; i < 6; i++)
            {
                float side = i < 3 ? 1.0f : -1.0f;
                float swing = (float)Math.Sin(legCycle + i * MathHelper.Pi) * 0.4f;
                Matrix leg = Matrix.CreateRotationY(swing) * Matrix.CreateRotationY(side > 0 ? 0f : MathHelper.Pi) * Matrix.CreateTranslation(side * 1.5f, 0f, (i % 3) - 1.0f);
                EnemyBehaviour.DrawPart(this, LegModel, leg);
            }

            if (IsThrusting())
            {
                EnemyBehaviour.DrawThrust(this, ThrustModel, Matrix.CreateRotationX(MathHelper.Pi));
            }

            base.DrawGameEntity(gameTime);
        }
        #endregion
    }
}
