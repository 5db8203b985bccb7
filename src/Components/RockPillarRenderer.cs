/*
 * Manages a fixed pool of 48 rock pillar entities on one planetoid, lays out a seeded subset of
 * them, and draws the ones near the player as instances of a single model. ResetRocks chooses the
 * model variant, places base pillars and smaller companions, and registers base pillars with the
 * radar. It also sets the shared texture and light on the model's effects. Update rebuilds
 * VisibleRocks from EnabledRocks each frame, and Draw packs their orientation matrices into one
 * instanced draw call. SetUpGameComponents must run before ResetRocks so that the model and the
 * radar sprite exist.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Labs.Games.RGC.Entity.Scenary;
using Labs.Games.RGC.Entity;
using Labs.Games.RGC.Instancing;

namespace Labs.Games.RGC.Components
{
    public class RockPillarRenderer : DrawableGameComponent
    {
        #region Variables
        /// <summary>
        /// Pool size. Every pillar is created once in the constructor and reused by later resets
        /// rather than allocated again.
        /// </summary>
        private static int SIZE = 48;
        SpriteBatch spriteBatch;
        Random rnd;

        // Rotation Acceleration Counters
        static Vector3 ACCEL_MIN = new Vector3(-100, -100, -100);
        static Vector3 ACCEL_MAX = new Vector3(100, 100, 100);

        /// <summary>
        /// Per-frame buffer for instance matrices, reused across frames and resized only when the
        /// visible count changes.
        /// </summary>
        Matrix[] instanceTransforms;
        #endregion
        #region Properties
        public Planetoid AssociatedPlanetoid { get; set; }
        public InstancedModel PillarModel { get; set; }
        public RailGunCharlie RGC { get; set; }
        public List<GameEntity> Rocks { get; set; }
        public List<GameEntity> EnabledRocks { get; set; }
        public List<GameEntity> VisibleRocks { get; set; }
        public Texture2D RadarSprite { get; set; }
        public int Seed { get; set; }
        #endregion
        /// <summary>
        /// Number of the pillar model variant currently loaded, used to skip reloading when a reset
        /// picks the same one.
        /// </summary>
        private int modelIdx = 1;
        public RockPillarRenderer(RailGunCharlie game, int seed, Planetoid assocPlanet)
            : base(game)
        {
            this.RGC = game;
            AssociatedPlanetoid = assocPlanet;

            Rocks = new List<GameEntity>(SIZE);
            EnabledRocks = new List<GameEntity>(SIZE);
            VisibleRocks = new List<GameEntity>(SIZE);
            for (int i = 0; i < SIZE; i++)
            {
                RockPillar rock = new RockPillar(game, 0, AssociatedPlanetoid);
                Rocks.Add(rock);
            }
            EnabledChanged += new EventHandler(RockPillarRenderer_EnabledChanged);
            VisibleChanged += new EventHandler(RockPillarRenderer_VisibleChanged);
        }

        /// <summary>
        /// Pushes this component's Visible flag to every pooled pillar, including ones the last
        /// reset left hidden.
        /// </summary>
        void RockPillarRenderer_VisibleChanged(object sender, EventArgs e)
        {
            foreach (GameEntity entity in Rocks)
            {
                entity.Visible = this.Visible;
            }
        }

        void RockPillarRenderer_EnabledChanged(object sender, EventArgs e)
        {
            foreach (GameEntity entity in Rocks)
            {
                entity.Enabled = this.Enabled;
            }
        }
        public void ResetRocks(int seed)
        {
            Seed = seed;
            foreach (RockPillar rock in Rocks)
            {
                // Taking every pillar off the radar first keeps entries from the previous layout
                // off it.
                RGC.Radar.GameEntities.Remove(rock);
                rock.Enabled = false;
                rock.Visible = false;
            }
            EnabledRocks.Clear();
            VisibleRocks.Clear();
            // A fresh generator built from the seed makes the same seed reproduce the same model
            // choice, count, positions and scales.
            rnd = new Random(Seed);

            // rnd.Next(6) yields 0 to 5, so the variant is 1 to 6.
            int skew = 1 + rnd.Next(6);
            if (skew != modelIdx)
            {
                modelIdx = skew;
                PillarModel = Game.Content.Load<InstancedModel>(@"FBX/Planets/InstanceModels/pillar" + modelIdx);
            }
            skew = -1;
            // With 48 pillars this is 24 plus 0 to 23, so 24 to 47 pillars are placed, and the
            // loop always breaks before the pool runs out.
            int pillarCount = (Rocks.Count >> 1) + rnd.Next(Rocks.Count >> 1);
            RockPillar previous = null;
            foreach (RockPillar rock in Rocks)
            {
                rock.RadarSprite = RadarSprite;
                // skew starts at -1, so the first pillar is always a base pillar. After each base,
                // skew becomes -1, 0 or 1, and only a 1 adds one companion before the next base.
                if (skew <= 0)
                {
                    rock.Visible = true;
                    rock.Enabled = true;
                    rock.Initialise(rnd.Next(100000), AssociatedPlanetoid);
                    EnabledRocks.Add(rock);
                    // Removing before adding keeps a pillar from being listed twice on the radar;
                    // only base pillars are registered.
                    RGC.Radar.GameEntities.Remove(rock);
                    RGC.Radar.GameEntities.Add(rock);
                    pillarCount--;
                    if (pillarCount < 1)
                    {
                        break;
                    }
                    previous = rock;
                    skew = rnd.Next(3) - 1;
                }
                else
                {
                    skew--;
                    rock.Visible = true;
                    rock.Enabled = true;
                    // The companion copies the previous base pillar's spot and is nudged by the
                    // difference of two random values divided by 100, so each axis moves by less
                    // than 0.01.
                    rock.PositionXY = previous.PositionXY;
                    rock.PositionXY += new Vector2(((float)rnd.NextDouble() / 100.0f) - ((float)rnd.NextDouble() / 100.0f), ((float)rnd.NextDouble() / 100.0f) - ((float)rnd.NextDouble() / 100.0f));
                    // The companion's scale is between 0 and 0.9 of its base's scale, so it is
                    // always smaller.
                    rock.Scale = previous.Scale * (float)rnd.NextDouble() * 0.9f;
                    rock.TranslatePositionXY();
                    EnabledRocks.Add(rock);
                    pillarCount--;
                    if (pillarCount < 1)
                    {
                        break;
                    }
                }
            }
            Vector3 ambient = new Vector3(AssociatedPlanetoid.SkyColour.X, AssociatedPlanetoid.SkyColour.Y, AssociatedPlanetoid.SkyColour.Z);
            // Dark skies are replaced by a flat quarter-grey light. A sky colour of (0.2, 0.2,
            // 0.2) has a length of about 0.35 and is replaced, while (0.4, 0.4, 0.4), at about
            // 0.69, is kept.
            if (ambient.Length() < 0.5f)
            {
                ambient = Vector3.One / 4.0f;
            }
            // These effect parameters apply to every instance, so they are set once per reset
            // rather than once per pillar.
            foreach (InstancedModelPart part in PillarModel.ModelParts)
            {
                part.Effect.Parameters["Texture"].SetValue(AssociatedPlanetoid.Rock1Texture);
                part.Effect.Parameters["DiffuseLight"].SetValue(ambient);
            }
        }
        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            base.LoadContent();
        }

        public void SetUpGameComponents()
        {
            PillarModel = Game.Content.Load<InstancedModel>(@"FBX/Planets/InstanceModels/pillar" + modelIdx);
            RadarSprite = Game.Content.Load<Texture2D>(@"Sprites/Radar/radar_pillar");
        }
        public void Reset()
        {
            foreach (RockPillar rock in Rocks)
            {
                // Hides and disables every pillar and takes it off the radar, but leaves
                // EnabledRocks as it is; Update then skips those pillars through its Enabled
                // check.
                RGC.Radar.GameEntities.Remove(rock);
                rock.Enabled = false;
                rock.Visible = false;
            }
        }
        #region Updates
        public override void Update(GameTime gameTime)
        {
            #region Update Every Rock
            VisibleRocks.Clear();
            foreach (RockPillar rock in EnabledRocks)
            {
                // Pillars disabled since the last reset are skipped, so they are neither updated
                // nor drawn.
                if (rock.Enabled)
                {
                    rock.Update(gameTime);
                    // Distance culling applies unless the planetoid is in spaceside render mode,
                    // in which case every enabled pillar is drawn.
                    if (rock.DistanceToPlayer < RGC.VisualDistance || AssociatedPlanetoid.RenderMode == Planetoid.RenderModes.spaceside)
                    {
                        VisibleRocks.Add(rock);
                    }
                }
            }
            #endregion
            base.Update(gameTime);
        }
        #endregion
        #region Rendering
        // Устанавливает состояние устройства и всех эффектов перед отрисовкой.
        public override void Draw(GameTime gameTime)
        {
            if (VisibleRocks.Count > 0)
            {
                RenderState rs = GraphicsDevice.RenderState;
                // The light points along the planetoid's position vector. The zero check avoids
                // normalising a zero vector, which would give non-numbers.
                Vector3 lightDirection = AssociatedPlanetoid.Position;
                if (lightDirection != Vector3.Zero)
                {
                    lightDirection.Normalize();
                }
                foreach (InstancedModelPart part in PillarModel.ModelParts)
                {
                    part.Effect.Parameters["LightDirection"].SetValue(lightDirection);
                }

                rs.DepthBufferEnable = true;
                rs.AlphaBlendEnable = false;
                rs.AlphaTestEnable = false;
                // Array.Resize allocates only when the length differs, so a steady visible count
                // reuses the same buffer.
                Array.Resize(ref instanceTransforms, VisibleRocks.Count);
                int i = 0;
                foreach (RockPillar rock in VisibleRocks)
                {
                    instanceTransforms[i++] = rock.OrientationToPlanet;
                }
                PillarModel.DrawInstances(instanceTransforms, RGC.MatrixContainer.ViewMatrix, RGC.MatrixContainer.ProjectionMatrix);
            }
            base.Draw(gameTime);
        }
        #endregion
    }
}
