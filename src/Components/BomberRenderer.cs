/*
 * Keeps a fixed pool of eight bomber entities, created once by SetUpGameComponents, and reuses
 * them instead of allocating new ones. SpawnBomber takes the first disabled bomber in the pool,
 * resets it at a position on the associated planetoid, and gives it radar settings and a gun
 * obtained from the game's gun renderer. Each Update rebuilds two lists: the bombers still enabled
 * after their own update, and the subset within the game's visual distance. Draw then draws only
 * that visible subset. SetUpGameComponents must run before Update, Draw, SpawnBomber or
 * ResetBombers, because it creates the lists those methods read.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class BomberRenderer : Microsoft.Xna.Framework.DrawableGameComponent
    {
        private static bool DEBUG = false;
        private static bool DEBUG_COLLISION = false;
        /// <summary>
        /// Pool size: it sets how many bombers are built and the list capacities, so at most eight
        /// bombers can be active at once.
        /// </summary>
        private static int SIZE = 8;
        private static Vector3 ACCEL_MIN = new Vector3(-100, -100, -100);
        private static Vector3 ACCEL_MAX = new Vector3(100, 100, 100);

        private Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch;
        Random rnd;

        /// <summary>
        /// Passed to each bomber's Reset at spawn time, so it must be set before SpawnBomber is
        /// called.
        /// </summary>
        public Planetoid AssociatedPlanetoid { get; set; }
        public Model BomberModel { get; set; }
        public Model ThrustModel { get; set; }
        public RailGunCharlie RGC { get; set; }
        public List<Bomber> Bombers { get; set; }
        /// <summary>
        /// Rebuilt from scratch on every Update; it holds bombers that are still enabled after
        /// updating.
        /// </summary>
        public List<Labs.Games.RGC.Entity.GameEntity> EnabledGameEntities { get; set; }
        /// <summary>
        /// A subset of EnabledGameEntities that is rebuilt with it; this is the only list Draw
        /// iterates.
        /// </summary>
        public List<Labs.Games.RGC.Entity.GameEntity> VisibleGameEntities { get; set; }
        public Texture2D DefaultRadarSprite { get; set; }

        public BomberRenderer(RailGunCharlie game): base(game)
        {
            this.RGC = game;
            rnd = new Random(Environment.TickCount);
        }

        /// <summary>
        /// Deactivate all Bombers
        /// </summary>
        public void ResetBombers()
        {
            // Clearing Enabled is what lets FindFreeBomber hand a bomber out again. Bombers is
            // null until SetUpGameComponents has run.
            foreach (Bomber Bomber in Bombers)
            {
                Bomber.Life = 0;
                Bomber.Visible = false;
                Bomber.Enabled = false;
            }
        }

        /// <summary>
        /// Spawn a Bomber
        /// </summary>
        /// <param name="positionXY"></param>
        /// <returns></returns>
        public Bomber SpawnBomber(Vector2 positionXY)
        {
            // Returns null when all eight bombers are enabled; in that case nothing is configured
            // and null goes back to the caller.
            Bomber Bomber = FindFreeBomber();
            if (Bomber != null)
            {
                Bomber.Reset(positionXY, this.AssociatedPlanetoid);
                Bomber.RadarSprite = this.DefaultRadarSprite;
                Bomber.RadarColour = Color.Magenta;
                Bomber.RadarSpriteOrientates = true;

                // The mount transform turns the gun by Pi about Z, because the rotation is applied
                // first, and then translates it by (0, -3, 2).
                Bomber.NoxinGun = this.RGC.NoxinGunRenderer.ResetGun(Bomber, Matrix.CreateRotationZ(MathHelper.Pi) * Matrix.CreateTranslation(new Vector3(0, -3, 2)), false);
            }

            return Bomber;
        }

        /// <summary>
        /// Find a Bomber that is free
        /// </summary>
        /// <returns></returns>
        private Bomber FindFreeBomber()
        {
            Bomber Bomber = null;
            // First-fit linear scan in list order, so bombers at lower indices are reused first.
            foreach (Bomber b in Bombers)
            {
                if (b.Enabled == false)
                {
                    Bomber = b;
                    break;
                }
            }

            return Bomber;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(this.GraphicsDevice);
            base.LoadContent();
        }

        public void SetUpGameComponents()
        {
            // Set up models
            this.BomberModel = this.Game.Content.Load<Model>("FBX/NoxinBomber/Bomber");
            this.ThrustModel = this.Game.Content.Load<Model>("FBX/Noxin/Thruster/thrust");

            Helper.ModelAdjuster.SetModelMeshAlpha(ThrustModel, "Cone01", 0.9999f); // To get it drawn after the box
            Helper.ModelAdjuster.SetModelMeshEmissive(ThrustModel, "Cone01", Vector3.One);

            // All three lists get SIZE capacity because they never hold more entries than the pool
            // has bombers.
            Bombers = new List<Bomber>(SIZE);
            EnabledGameEntities = new List<Labs.Games.RGC.Entity.GameEntity>(SIZE);
            VisibleGameEntities = new List<Labs.Games.RGC.Entity.GameEntity>(SIZE);
            for (int i = 0; i < SIZE; i++)
            {
                Bomber b = new Bomber(this.RGC, Bomber.Types.Standard);
                b.BomberModel = this.BomberModel;
                b.ThrustModel = this.ThrustModel;
                b.Name = "Bomber";
                b.CanUseName = true;
                Bombers.Add(b);
                
                RGC.Radar.GameEntities.Remove(b);
                RGC.Radar.GameEntities.Add(b);
            }
        }

        public override void Update(GameTime gameTime)
        {
            EnabledGameEntities.Clear();
            VisibleGameEntities.Clear();

            foreach (Labs.Games.RGC.Entity.GameEntity b in Bombers)
            {
                if (b.Enabled)
                {
                    b.Update(gameTime);
                    // The bomber's own Update can change Enabled, so it is checked again here. A
                    // bomber disabled during this frame is neither listed nor drawn, and
                    // FindFreeBomber can hand it out immediately.
                    if (b.Enabled)
                    {
                        EnabledGameEntities.Add(b);
                        // Strict less-than: a bomber exactly at VisualDistance stays enabled but
                        // is not drawn.
                        if (b.DistanceToPlayer < RGC.VisualDistance)
                        {
                            VisibleGameEntities.Add(b);
                        }
                    }
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // The visible list is a subset of the enabled one, so when nothing is enabled there is
            // nothing to draw, and the render states are left untouched.
            if (EnabledGameEntities.Count > 0)
            {
                // These device-wide states stay set after Draw returns. Setting them here means
                // bomber drawing does not depend on what earlier components, such as the sky box,
                // left behind.
                this.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                this.GraphicsDevice.RenderState.DepthBufferEnable = true;
                this.GraphicsDevice.RenderState.AlphaBlendEnable = true;

                foreach (Labs.Games.RGC.Entity.GameEntity b in VisibleGameEntities)
                {
                    b.Draw(gameTime);
                }
            }
            base.Draw(gameTime);
        }
    }
}
