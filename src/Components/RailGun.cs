using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Labs.Games.RGC.Entity;
using Labs.Games.RGC.Helper;

namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// The player's rail gun: a hover gun driven over the planet by the left thumbstick (X turns,
    /// Y thrusts along the heading), looking up and down with the right thumbstick, firing laser
    /// bolts with the right trigger and smart bombs with B. It sets the camera's targets every
    /// frame, so the view follows it. Heading 0 faces along -X of PositionXY; one unit of X covers
    /// four times the ground of one unit of Y, as for the swarmers.
    /// </summary>
    public class RailGun : GameEntity
    {
        /* ------------------------------------------------- */
        #region Constants
        private const int BOLT_COUNT = 32;
        private const float BOLT_SPEED = 4000f;
        private const double BOLT_LIFE = 1.5;
        private const double FIRE_INTERVAL = 0.1;

        private const float TURN_RATE = 1.5f;
        private const float THRUST = 0.1f;
        private const float DRAG = 1.5f;
        private const float MAX_SPEED = 0.05f;

        private const float LOOK_RATE = 1.0f;
        private const float LOOK_LIMIT = 0.6f;

        private const float VIBRO_RISE = 2.0f;
        private const float VIBRO_FALL = 1.5f;
        private const float VIBRO_MAX = 0.5f;

        private const float HOVER_ALTITUDE = 20f;
        private const float BOUNDING_RADIUS = 100f;

        private const float CAMERA_BEHIND = 600f;
        private const float CAMERA_ABOVE = 250f;
        private const float CAMERA_LOOK_AHEAD = 1000f;
        private const float COCKPIT_ABOVE = 60f;
        private const double NEW_VIEW_SECONDS = 2.0;
        private const double TOGGLE_VIEW_SECONDS = 0.5;

        /// <summary>
        /// Where a new level puts the gun: opposite the Merciless' drop point, on the equator.
        /// </summary>
        private static readonly Vector2 START_POSITION = new Vector2(0.25f, 0.5f);
        #endregion
        /* ------------------------------------------------- */
        #region Member Variables
        private GamePadState previousPad;
        private double fireDelay;
        private float lookPitch;
        private Vector3 forward;
        private Vector3 up;

        private Model railGunModel;
        #endregion
        /* ------------------------------------------------- */
        #region Properties
        /// <summary>
        /// The player's bolts; enemies test them for hits and set HasCollided.
        /// </summary>
        public List<LaserBolt> LaserBolts { get; private set; }

        /// <summary>
        /// Lives left; ScoreManager adds one every 10000 points.
        /// </summary>
        public int Lives { get; set; }

        /// <summary>
        /// Smart bombs left for B; ScoreManager adds one every 10000 points.
        /// </summary>
        public int SmartBombs { get; set; }

        /// <summary>
        /// Rises while the gun fires and dies away after; MatrixContainer shakes the camera by it
        /// and the game pad rumbles with it while the Vibration option is on.
        /// </summary>
        public float VibroAmount { get; private set; }

        /// <summary>
        /// Set by Y: the camera sits on the gun instead of behind it, and the shake uses the raw
        /// amplitude.
        /// </summary>
        public bool CameraToggle { get; private set; }

        /// <summary>
        /// The entity that enemies chase: the gun itself.
        /// </summary>
        public GameEntity RailGunGameEntity
        {
            get { return this; }
        }

        /// <summary>
        /// The gun's point relative to the planet's centre.
        /// </summary>
        public Vector3 PlanetaryPosition
        {
            get { return AbsolutePosition - AssociatedPlanetoid.Position; }
        }
        #endregion
        /* ------------------------------------------------- */
        #region Initialisation
        public RailGun(RailGunCharlie game)
            : base(game)
        {
            LaserBolts = new List<LaserBolt>(BOLT_COUNT);
            BoundingSphereRadius = BOUNDING_RADIUS;
            // Play resuming takes the pad as it is, so a button held through the fade is no press.
            EnabledChanged += delegate { previousPad = GamePad.GetState(PlayerIndex.One); };
        }

        /// <summary>
        /// Loads the gun's model and builds the bolt pool.
        /// </summary>
        public void SetUpGameComponents()
        {
            railGunModel = Game.Content.Load<Model>("FBX/Charlie/railgun");
            AssociatedPlanetoid = RGC.Planet;

            LaserBolts.Clear();
            for (int i = 0; i < BOLT_COUNT; i++)
            {
                LaserBolts.Add(new LaserBolt(RGC));
            }
        }

        /// <summary>
        /// Three lives and three smart bombs, the score back to zero, no smart bomb in flight, and
        /// the first level's placement.
        /// </summary>
        public void NewGame()
        {
            Lives = 3;
            SmartBombs = 3;
            RGC.SmartBombRenderer.PlasmaSpheres.Clear();
            RGC.ScoreManager.Reset();
            NewLevel();
        }

        /// <summary>
        /// Puts the gun back at the start, at rest and level, clears its bolts, raises the shield
        /// for a second and eases the camera from wherever it was to its new place behind the gun.
        /// </summary>
        public void NewLevel()
        {
            AssociatedPlanetoid = RGC.Planet;
            PositionXY = START_POSITION;
            PositionXYAcceleration = Vector2.Zero;
            Orientation = Vector3.Zero;
            Altitude = HOVER_ALTITUDE;
            lookPitch = 0f;
            VibroAmount = 0f;
            fireDelay = 0;
            foreach (LaserBolt lb in LaserBolts)
            {
                lb.Enabled = false;
                lb.Visible = false;
            }
            previousPad = GamePad.GetState(PlayerIndex.One);
            Enabled = true;
            Visible = true;

            PlaceOnPlanet();
            ShowShield();
            SetCameraTargets();
            RGC.CameraProcessor.SmoothPositionTransition(NEW_VIEW_SECONDS);
            RGC.CameraProcessor.SmoothLookAtTransition(NEW_VIEW_SECONDS);
        }
        #endregion
        /* ------------------------------------------------- */
        #region Hits
        /// <summary>
        /// Called when an enemy bolt or a collision reaches the gun. A hit while the shield is up
        /// is absorbed and leaves it fading as it was; any other costs a life and raises the
        /// shield, and the last life ends the game.
        /// </summary>
        public void HitSomething()
        {
            if (!Enabled)
            {
                return;
            }
            bool shielded = RGC.CharlieShield.Visible && RGC.CharlieShield.Alpha > 0f;
            if (shielded)
            {
                return;
            }
            ShowShield();

            Lives--;
            RGC.SoundManager.PlayCue("Large Explosion");
            if (Lives <= 0)
            {
                Lives = 0;
                VibroAmount = 0f;
                GamePad.SetVibration(PlayerIndex.One, 0f, 0f);
                Enabled = false;
                Visible = false;
                RGC.GameOver();
            }
        }

        private void ShowShield()
        {
            RGC.CharlieShield.Alpha = 1.0f;
            RGC.CharlieShield.Visible = true;
        }
        #endregion
        /* ------------------------------------------------- */
        #region Update
        public override void UpdateGameEntity(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            GamePadState pad = GamePad.GetState(PlayerIndex.One);

            Drive(pad, elapsed);
            Look(pad, elapsed);
            PlaceOnPlanet();

            if (pad.IsButtonDown(Buttons.Y) && previousPad.IsButtonUp(Buttons.Y))
            {
                CameraToggle = !CameraToggle;
                RGC.CameraProcessor.SmoothPositionTransition(TOGGLE_VIEW_SECONDS);
                RGC.CameraProcessor.SmoothLookAtTransition(TOGGLE_VIEW_SECONDS);
            }
            SetCameraTargets();

            Fire(pad, gameTime);
            foreach (LaserBolt lb in LaserBolts)
            {
                if (lb.Enabled)
                {
                    lb.Update(gameTime);
                }
            }

            if (pad.IsButtonDown(Buttons.B) && previousPad.IsButtonUp(Buttons.B) && SmartBombs > 0)
            {
                RGC.SmartBombRenderer.SpawnSmartBomb();
                SmartBombs--;
            }

            previousPad = pad;
            base.UpdateGameEntity(gameTime);
        }

        /// <summary>
        /// Left stick X turns the heading, Y pushes along it; drag slows the gun and its speed is
        /// capped. Velocity is kept in PositionXYAcceleration, which collisions also change.
        /// </summary>
        private void Drive(GamePadState pad, float elapsed)
        {
            Vector2 stick = pad.ThumbSticks.Left;
            Orientation.Y -= stick.X * TURN_RATE * elapsed;
            Orientation.Y = MathHelper.WrapAngle(Orientation.Y);

            Vector2 heading = new Vector2(-(float)Math.Cos(Orientation.Y), 4f * (float)Math.Sin(Orientation.Y));
            PositionXYAcceleration += heading * (stick.Y * THRUST * elapsed);
            PositionXYAcceleration -= PositionXYAcceleration * (DRAG * elapsed);

            // Speed is measured in X units, so Y counts a quarter.
            float speed = new Vector2(PositionXYAcceleration.X, PositionXYAcceleration.Y * 0.25f).Length();
            if (speed > MAX_SPEED)
            {
                PositionXYAcceleration *= MAX_SPEED / speed;
            }
            MovePositionXY(elapsed);
        }

        /// <summary>
        /// Right stick Y tilts the view, upside down while Invert is on; Sensitivity 0.5 gives the
        /// base rate, 0 a quarter of it and 1 one and three quarters.
        /// </summary>
        private void Look(GamePadState pad, float elapsed)
        {
            float rate = LOOK_RATE * (0.25f + RGC.Options.Sensitivity.ScalarValue * 1.5f);
            if (RGC.Options.Invert.BoolValue)
            {
                rate = -rate;
            }
            lookPitch = MathHelper.Clamp(lookPitch + pad.ThumbSticks.Right.Y * rate * elapsed, -LOOK_LIMIT, LOOK_LIMIT);
        }

        /// <summary>
        /// Translate, orient, take the absolute position, then the bounding sphere, shadow and the
        /// gun's world forward and up.
        /// </summary>
        private void PlaceOnPlanet()
        {
            TranslatePositionXY();
            CalculateOrientationToPlanet();
            CalculateAbsolutePosition();
            BoundingSphere = new BoundingSphere(AbsolutePosition, BoundingSphereRadius);

            forward = Vector3.Normalize(Vector3.TransformNormal(Vector3.Forward, OrientationToPlanet));
            up = Vector3.Normalize(Vector3.TransformNormal(Vector3.Up, OrientationToPlanet));

            CalculateSurfaceOrientationToPlanet();
            AddShadow(SurfaceOrientationToPlanet);
        }

        /// <summary>
        /// Behind and above the gun looking over it along the heading, or on the gun with Y; the
        /// right stick's tilt raises or lowers the point looked at.
        /// </summary>
        private void SetCameraTargets()
        {
            Vector3 lookAt = AbsolutePosition + forward * CAMERA_LOOK_AHEAD + up * (CAMERA_LOOK_AHEAD * (float)Math.Tan(lookPitch));
            if (CameraToggle)
            {
                RGC.CameraProcessor.CameraTargetPosition = AbsolutePosition + up * COCKPIT_ABOVE;
            }
            else
            {
                RGC.CameraProcessor.CameraTargetPosition = AbsolutePosition - forward * CAMERA_BEHIND + up * CAMERA_ABOVE;
            }
            RGC.CameraProcessor.CameraTargetLookAt = lookAt;
            RGC.CameraProcessor.CameraUpVector = up;
        }

        /// <summary>
        /// While the right trigger is held a bolt leaves every FIRE_INTERVAL along the view's tilt
        /// and VibroAmount rises; otherwise it dies away. The pad rumbles by it while Vibration is
        /// on.
        /// </summary>
        private void Fire(GamePadState pad, GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            fireDelay -= gameTime.ElapsedGameTime.TotalSeconds;

            if (pad.Triggers.Right > 0.5f)
            {
                VibroAmount = Math.Min(VIBRO_MAX, VibroAmount + VIBRO_RISE * elapsed);
                if (fireDelay <= 0)
                {
                    LaserBolt bolt = FindFreeBolt();
                    if (bolt != null)
                    {
                        Vector3 aim = forward * (float)Math.Cos(lookPitch) + up * (float)Math.Sin(lookPitch);
                        Vector3 start = PlanetaryPosition + up * 30f + forward * 60f;
                        bolt.Spawn(start, aim * BOLT_SPEED, BOLT_LIFE, AssociatedPlanetoid);
                    }
                    fireDelay = FIRE_INTERVAL;
                }
            }
            else
            {
                VibroAmount = Math.Max(0f, VibroAmount - VIBRO_FALL * elapsed);
            }

            float motor = RGC.Options.Vibration.BoolValue ? VibroAmount : 0f;
            GamePad.SetVibration(PlayerIndex.One, motor, motor);
        }

        /// <summary>
        /// Returns null when every bolt is in flight.
        /// </summary>
        private LaserBolt FindFreeBolt()
        {
            foreach (LaserBolt lb in LaserBolts)
            {
                if (!lb.Enabled)
                {
                    return lb;
                }
            }
            return null;
        }
        #endregion
        /* ------------------------------------------------- */
        #region Draw
        /// <summary>
        /// The gun lit from the planet's centre outwards; its bolts are drawn by the laser bolt renderer.
        /// </summary>
        public override void DrawGameEntity(GameTime gameTime)
        {
            RGC.GraphicsDevice.RenderState.DepthBufferEnable = true;
            RGC.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            // The translation goes in as the position, which also gives the light its direction.
            Matrix world = OrientationToPlanet;
            world.Translation = Vector3.Zero;
            Render.DrawModel(RGC, railGunModel, world, AbsolutePosition);
            base.DrawGameEntity(gameTime);
        }
        #endregion
    }
}
