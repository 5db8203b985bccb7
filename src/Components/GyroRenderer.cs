/*
 * Keeps a fixed pool of six gyro entities for one planetoid and reuses disabled ones rather than
 * creating new ones. SetUpGameComponents loads the gyro and wing models, builds the pool and the
 * two per-frame lists, and registers each gyro with the radar. It must run before Update, Draw,
 * SpawnGyro or ResetGyros, because those read the lists it creates. SpawnGyro takes the first
 * disabled gyro and resets it onto AssociatedPlanetoid, and ResetGyros turns every gyro off again.
 * Each Update rebuilds the enabled and visible lists from the pool, and Draw renders only the
 * visible list built by the last Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Labs.Games.RGC.Entity;

namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class GyroRenderer : DrawableGameComponent
    {
        /* ------------------------------------------------- */
        #region Member Variables
        private static bool DEBUG = false;
        private static bool DEBUG_COLLISION = false;
        private static Vector3 ACCEL_MIN = new Vector3(-100, -100, -100);
        private static Vector3 ACCEL_MAX = new Vector3(100, 100, 100);
        /// <summary>
        /// Pool size: once all six gyros are enabled, SpawnGyro returns null until one is disabled.
        /// </summary>
        private static int SIZE = 6;

        SpriteBatch spriteBatch;
        Random rnd;
        #endregion
        /* ------------------------------------------------- */
        #region Properties
        public Planetoid AssociatedPlanetoid { get; set; }
        public Model GyroModel { get; set; }
        public Model WingModel { get; set; }
        public RailGunCharlie RGC { get; set; }

        /// <summary>
        /// Gyros is the whole pool. EnabledGameEntities and VisibleGameEntities are subsets that
        /// Update clears and refills every frame.
        /// </summary>
        public List<Gyro> Gyros { get; set; }
        public List<GameEntity> EnabledGameEntities { get; set; }
        public List<GameEntity> VisibleGameEntities { get; set; }

        public Texture2D DefaultRadarSprite { get; set; }


        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="game"></param>
        public GyroRenderer(RailGunCharlie game)
            : base(game)
        {
            this.RGC = game;

            rnd = new Random(Environment.TickCount);
        }
        /// <summary>
        /// reset all gyros
        /// </summary>
        public void ResetGyros()
        {
            // Clearing Enabled is what returns each gyro to the pool, since FindFreeGyro chooses
            // on Enabled alone. Life and Visible are cleared so a later Reset starts from a dead,
            // hidden state.
            foreach (Gyro gy in Gyros)
            {
                gy.Life = 0;
                gy.Visible = false;
                gy.Enabled = false;

            }
        }
        /// <summary>
        /// Spawn a new gyro and add it to the planet
        /// </summary>
        public Gyro SpawnGyro()
        {
            // Null means every gyro in the pool is enabled, and callers must allow for that.
            Gyro gyro = FindFreeGyro();
            if (gyro != null)
            {
                gyro.Reset(AssociatedPlanetoid);
                // Radar settings are set again after each Reset, so a recycled gyro always shows
                // the default sprite in yellow, oriented.
                gyro.RadarSprite = DefaultRadarSprite;
                gyro.RadarColour = Color.Yellow;
                gyro.RadarSpriteOrientates = true;
                return gyro;
            }
            return null;
        }
        /// <summary>
        /// find free gyro in list
        /// </summary>
        /// <returns></returns>
        Gyro FindFreeGyro()
        {
            Gyro gyro = null;
            // Linear scan in list order. If gyros 0 and 1 are enabled and gyro 2 is not, gyro 2 is
            // returned.
            foreach (Gyro candidate in Gyros)
            {
                if (candidate.Enabled == false)
                {
                    gyro = candidate;
                    break;
                }
            }
            return gyro;
        }

        #endregion
        /* ------------------------------------------------- */
        #region Initialisation and Loading

        public override void Initialize()
        {

            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            this.spriteBatch = new SpriteBatch(GraphicsDevice);

            base.LoadContent();
        }
        /// <summary>
        /// set the 3D models used
        /// </summary>
        public void SetUpGameComponents()
        {
            this.GyroModel = Game.Content.Load<Model>("FBX/NoxinGyro/gyro");
            WingModel = Game.Content.Load<Model>("FBX/NoxinGyro/wing");

            Gyros = new List<Gyro>(SIZE);
            EnabledGameEntities = new List<GameEntity>(SIZE);
            VisibleGameEntities = new List<GameEntity>(SIZE);

            for (int i = 0; i < SIZE; i++)
            {
                // All gyros share the two loaded models rather than loading their own.
                Gyro gyro = new Gyro((RailGunCharlie)Game, Gyro.Types.Standard);
                gyro.GyroModel = GyroModel;
                gyro.WingModel = WingModel;
                gyro.Name = "Gyro";
                gyro.CanUseName = true;

      
                Gyros.Add(gyro);
                // Each pooled gyro is registered with the radar when it is created, not when it is
                // spawned.
                RGC.Radar.GameEntities.Remove(gyro);
                RGC.Radar.GameEntities.Add(gyro);

            }
        }

        #endregion
        /* ------------------------------------------------- */
        #region Game Loop
        public override void Update(GameTime gameTime)
        {
            // Update all the gyros
            EnabledGameEntities.Clear();
            VisibleGameEntities.Clear();

            foreach (GameEntity gyro in Gyros)
            {
                if (gyro.Enabled)
                {
                    gyro.Update(gameTime);
                    // Enabled is checked again after Update, so a gyro whose own update switched
                    // it off this frame is left out of both lists.
                    if (gyro.Enabled)
                    {
                        EnabledGameEntities.Add(gyro);
                        // The visible list is a subset of the enabled list. A gyro joins it only
                        // when its distance to the player is below RGC.VisualDistance.
                        if (gyro.DistanceToPlayer < RGC.VisualDistance)
                        {
                            VisibleGameEntities.Add(gyro);

                        }
                    }
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// draw enabled 3D models
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // If no gyro is enabled, the render state is left untouched and nothing is drawn.
            if (EnabledGameEntities.Count > 0)
            {

                // Gyros are drawn as opaque models: depth test and depth writes are on and
                // blending is off.
                GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                GraphicsDevice.RenderState.DepthBufferEnable = true;
                GraphicsDevice.RenderState.AlphaBlendEnable = false;

                foreach (GameEntity gyro in VisibleGameEntities)
                {
                    gyro.Draw(gameTime);
                }
            }
            base.Draw(gameTime);
        }


        #endregion
    }
}
