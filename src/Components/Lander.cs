using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Labs.Games.RGC.AI;
using Labs.Games.RGC.Entity;

namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// The snatcher. In Seek it hunts the nearest free pod on the ground, drops onto it and grabs
    /// it; in PickUp it carries the pod up, to its mothership if it has one, else to the top of
    /// the sky. A lander shot while carrying lets the pod fall. One that gets its pod away loses
    /// the pod and becomes a Mutant in MutantAttack, chasing its Target.
    /// </summary>
    public class Lander : GameEntity
    {
        /* ------------------------------------------------- */
        #region Constants
        private const float SEEK_SPEED = 0.01f;
        private const float CARRY_SPEED = 0.006f;
        private const float MUTANT_SPEED = 0.02f;
        private const float CRUISE_ALTITUDE = 600.0f;
        private const float ESCAPE_ALTITUDE = 3000.0f;
        private const float CLIMB_RATE = 150.0f;
        private const float DIVE_RATE = 300.0f;
        /// <summary>
        /// How far the pod hangs below the lander: the pod renderer lifts a pod by about 150 on
        /// its own, so its centre rides 100 below the lander's.
        /// </summary>
        private const float POD_HANG = 250.0f;
        private const float GRAB_DISTANCE = 300.0f;
        /// <summary>
        /// A pod lower than this counts as down on the ground.
        /// </summary>
        private const float LANDED_ALTITUDE = 100.0f;
        #endregion
        /* ------------------------------------------------- */
        #region Member Variables
        public enum Types { Lander, Mutant };
        public enum FlightModes { Seek, PickUp, MutantAttack };

        private float heading;
        private Vector2 wanderTarget;
        private double fireDelay;
        private double wobblePhase;
        private Pod targetPod;
        private Pod carriedPod;
        #endregion
        /* ------------------------------------------------- */
        #region Properties
        public Types Type { get; set; }
        public FlightModes FlightMode { get; set; }
        /// <summary>
        /// Life left; zero or less takes the lander out.
        /// </summary>
        public double Life { get; set; }
        /// <summary>
        /// What a mutant chases.
        /// </summary>
        public GameEntity Target { get; set; }
        /// <summary>
        /// The mothership that released this lander, or null. A carrying lander takes its pod up
        /// to it.
        /// </summary>
        public MotherShip ParentMotherShip { get; set; }
        public Model LanderModel { get; set; }
        public Model MutantModel { get; set; }
        public Model LanderLegModel { get; set; }
        public Model MutantLegModel { get; set; }
        #endregion
        /* ------------------------------------------------- */
        #region Initialisation
        public Lander(RailGunCharlie rgc, Types type)
            : base(rgc)
        {
            Type = type;
        }

        /// <summary>
        /// Brings the lander in from high above a surface position, as a plain lander seeking a
        /// pod, with no mothership. Life is 3 × difficulty, truncated, and at least 1.
        /// </summary>
        public void Reset(Vector2 positionXY, Planetoid planet)
        {
            DropPod();
            Enabled = true;
            Visible = true;
            AssociatedPlanetoid = planet;
            PositionXY = positionXY;
            PositionXYAcceleration = Vector2.Zero;
            wanderTarget = positionXY;
            heading = (float)RGC.Rnd.NextDouble() * MathHelper.TwoPi;
            wobblePhase = RGC.Rnd.NextDouble() * MathHelper.TwoPi;
            Orientation = new Vector3(0f, heading, 0f);
            Altitude = 2500.0f;
            Scale = Vector3.One * 12.0f;
            BoundingSphereRadius = 200.0f;
            Type = Types.Lander;
            FlightMode = FlightModes.Seek;
            Target = null;
            ParentMotherShip = null;
            targetPod = null;
            Life = Math.Max(1, (int)(3.0f * RGC.LevelManager.LevelDifficulty));
            Score = 150;
            fireDelay = 2.0 + RGC.Rnd.NextDouble() * 2.0;
            EnemyBehaviour.Place(this, BoundingSphereRadius);
        }
        #endregion
        /* ------------------------------------------------- */
        #region Game Loop
        public override void UpdateGameEntity(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            switch (FlightMode)
            {
                case FlightModes.Seek:
                    Seek(elapsed);
                    break;
                case FlightModes.PickUp:
                    Carry(elapsed);
                    break;
                case FlightModes.MutantAttack:
                    Attack(elapsed, gameTime);
                    break;
            }

            MovePositionXY(elapsed);
            double t = gameTime.TotalGameTime.TotalSeconds + wobblePhase;
            Orientation = new Vector3((float)Math.Sin(t) * 0.1f, heading, (float)Math.Cos(t) * 0.1f);
            EnemyBehaviour.Place(this, BoundingSphereRadius);
            EnemyBehaviour.CastShadow(this, 15.0f);

            if (carriedPod != null)
            {
                HoldPod();
            }

            // Landers shoot now and then; mutants twice as often.
            fireDelay -= elapsed;
            if (fireDelay < 0)
            {
                if (DistanceToPlayer < RGC.VisualDistance * 0.5f)
                {
                    EnemyBehaviour.FireAtPlayer(this, EnemyBehaviour.GetPlanetaryPosition(this));
                }
                fireDelay = Math.Max(0.5, (2.0 + RGC.Rnd.NextDouble() * 3.0) * (1.5 - RGC.LevelManager.LevelDifficulty));
                if (Type == Types.Mutant)
                {
                    fireDelay *= 0.5;
                }
            }

            LaserBolt bolt;
            double damage = EnemyBehaviour.TakeHits(this, out bolt);
            if (damage > 0)
            {
                // Any hit makes a carrying lander let go of its pod.
                if (FlightMode == FlightModes.PickUp)
                {
                    DropPod();
                    FlightMode = FlightModes.Seek;
                }

                Life -= damage;
                EnemyBehaviour.ResolveHit(this, bolt, Life, 1.0f);
            }

            base.UpdateGameEntity(gameTime);
        }

        /// <summary>
        /// Heads for the nearest free pod at cruise height and drops onto it once above it; with
        /// no free pod it wanders.
        /// </summary>
        private void Seek(float elapsed)
        {
            if (!IsFree(targetPod))
            {
                targetPod = FindFreePod();
            }

            if (targetPod == null)
            {
                if (EnemyBehaviour.GetOffset(PositionXY, wanderTarget).Length() < 0.02f)
                {
                    wanderTarget = new Vector2((float)RGC.Rnd.NextDouble(), 0.1f + (float)RGC.Rnd.NextDouble() * 0.8f);
                }
                Steer(wanderTarget, SEEK_SPEED, 1.0f, elapsed);
                Altitude = Approach(Altitude, CRUISE_ALTITUDE, DIVE_RATE, elapsed);
                return;
            }

            float offset = EnemyBehaviour.GetOffset(PositionXY, targetPod.PositionXY).Length();
            // Slows down as it closes in, so it does not overshoot the pod.
            Steer(targetPod.PositionXY, SEEK_SPEED * MathHelper.Clamp(offset * 50.0f, 0.1f, 1.0f), 2.0f, elapsed);
            if (offset < 0.01f)
            {
                Altitude = Approach(Altitude, targetPod.Altitude + POD_HANG, DIVE_RATE, elapsed);
            }
            else
            {
                Altitude = Approach(Altitude, CRUISE_ALTITUDE, DIVE_RATE, elapsed);
            }

            if ((AbsolutePosition - targetPod.AbsolutePosition).Length() < GRAB_DISTANCE)
            {
                carriedPod = targetPod;
                carriedPod.AssociatedLander = this;
                targetPod = null;
                FlightMode = FlightModes.PickUp;
                RGC.SoundManager.PlayCue("button111");
            }
        }

        /// <summary>
        /// Climbs with the pod, towards the mothership if it still flies. Reaching it, or the top
        /// of the sky without one, gets the pod away.
        /// </summary>
        private void Carry(float elapsed)
        {
            if (carriedPod == null || !carriedPod.Enabled || carriedPod.AssociatedLander != this)
            {
                carriedPod = null;
                FlightMode = FlightModes.Seek;
                return;
            }

            if (ParentMotherShip != null && ParentMotherShip.Enabled)
            {
                Steer(ParentMotherShip.PositionXY, CARRY_SPEED, 1.0f, elapsed);
                Altitude = Approach(Altitude, ParentMotherShip.Altitude, CLIMB_RATE, elapsed);
                if ((AbsolutePosition - ParentMotherShip.AbsolutePosition).Length() < ParentMotherShip.BoundingSphere.Radius)
                {
                    Mutate();
                }
            }
            else
            {
                PositionXYAcceleration = Vector2.Zero;
                Altitude += CLIMB_RATE * elapsed;
                if (Altitude > ESCAPE_ALTITUDE)
                {
                    Mutate();
                }
            }
        }

        /// <summary>
        /// A mutant races at its target (the player, unless told otherwise) at the target's height.
        /// </summary>
        private void Attack(float elapsed, GameTime gameTime)
        {
            if (Target == null)
            {
                Target = RGC.PlayerRailGun.RailGunGameEntity;
            }
            Steer(Target.PositionXY, MUTANT_SPEED, 3.0f, elapsed);
            float weave = 100.0f * (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 3.0 + wobblePhase);
            Altitude = Approach(Altitude, Math.Max(100.0f, Target.Altitude + weave), DIVE_RATE, elapsed);
        }

        private void Steer(Vector2 target, float speed, float turnRate, float elapsed)
        {
            heading = EnemyBehaviour.TurnTowards(heading, EnemyBehaviour.GetHeading(PositionXY, target), turnRate, elapsed);
            PositionXYAcceleration = EnemyBehaviour.GetVelocity(heading, speed);
        }

        private static float Approach(float value, float target, float rate, float elapsed)
        {
            float step = rate * elapsed;
            if (value < target - step)
            {
                return value + step;
            }
            if (value > target + step)
            {
                return value - step;
            }
            return target;
        }
        #endregion
        /* ------------------------------------------------- */
        #region Pods

        /// <summary>
        /// True when the pod is out on the planet, carried by nobody and sought by no other lander.
        /// </summary>
        private bool IsFree(Pod pod)
        {
            if (pod == null || !pod.Enabled || pod.InsideTransport || pod.AssociatedLander != null)
            {
                return false;
            }
            foreach (Lander lander in RGC.LanderRenderer.Landers)
            {
                if (lander != this && lander.Enabled && lander.targetPod == pod)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The nearest free pod down on the ground; one still falling, such as a pod just dropped,
        /// is left until it lands.
        /// </summary>
        private Pod FindFreePod()
        {
            Pod nearest = null;
            float nearestOffset = float.MaxValue;
            foreach (Pod pod in RGC.PodRenderer.EnabledPods)
            {
                if (IsFree(pod) && pod.Altitude < LANDED_ALTITUDE)
                {
                    float offset = EnemyBehaviour.GetOffset(PositionXY, pod.PositionXY).Length();
                    if (offset < nearestOffset)
                    {
                        nearest = pod;
                        nearestOffset = offset;
                    }
                }
            }
            return nearest;
        }

        /// <summary>
        /// Keeps the carried pod hanging under the lander; the pod renderer's own fall this frame
        /// is undone on the next.
        /// </summary>
        private void HoldPod()
        {
            carriedPod.PositionXY = PositionXY;
            carriedPod.PositionXYAcceleration = PositionXYAcceleration;
            carriedPod.Altitude = Altitude - POD_HANG;
            carriedPod.AltitudeAccel = 0f;
            carriedPod.TranslatePositionXY();
        }

        /// <summary>
        /// Lets go of the pod, which falls from where it is with the lander's drift.
        /// </summary>
        private void DropPod()
        {
            if (carriedPod != null)
            {
                if (carriedPod.AssociatedLander == this)
                {
                    carriedPod.AssociatedLander = null;
                    carriedPod.AltitudeAccel = 0f;
                }
                carriedPod = null;
            }
        }

        /// <summary>
        /// The pod is gone for good and the lander turns mutant, chasing the player.
        /// </summary>
        private void Mutate()
        {
            carriedPod.AssociatedLander = null;
            carriedPod.Enabled = false;
            carriedPod.Visible = false;
            carriedPod = null;

            Type = Types.Mutant;
            FlightMode = FlightModes.MutantAttack;
            Target = RGC.PlayerRailGun.RailGunGameEntity;
            Name = "Mutant Snatcher";
            CanUseName = true;

            RGC.ExplosionRenderer.SpawnCloudExplosionbyIndex(EnemyBehaviour.GetPlanetaryPosition(this), new Vector4(1.0f, 0.2f, 1.0f, 1.0f), 1.0, 30.0f, 8);
            RGC.SoundManager.PlayCue("AlienScream1");
        }
        #endregion
        /* ------------------------------------------------- */
        #region Draw

        /// <summary>
        /// The lander or mutant body with its legs.
        /// </summary>
        public override void DrawGameEntity(GameTime gameTime)
        {
            RGC.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            RGC.GraphicsDevice.RenderState.DepthBufferEnable = true;
            if (Type == Types.Mutant)
            {
                EnemyBehaviour.DrawPart(this, MutantModel, Matrix.Identity);
                EnemyBehaviour.DrawPart(this, MutantLegModel, Matrix.Identity);
            }
            else
            {
                EnemyBehaviour.DrawPart(this, LanderModel, Matrix.Identity);
                EnemyBehaviour.DrawPart(this, LanderLegModel, Matrix.Identity);
            }
            base.DrawGameEntity(gameTime);
        }
        #endregion
    }
}
