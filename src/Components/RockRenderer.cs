/*
 * Manages a fixed pool of 128 small rock entities on one planetoid, scatters a seeded subset of
 * them, often in clusters at the rock pillars, and draws the nearby ones as instances of one
 * boulder model. ResetRocks reads RGC.RockPillarRenderer, so the pillars should be reset first for
 * rocks to gather around the new pillar layout. Update rebuilds VisibleRocks each frame. Draw sets
 * render state and lighting, then submits every visible orientation matrix in one instanced call.
 * SetUpGameComponents must load RockModel before ResetRocks or Draw runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Labs.Games.RGC;
using Labs.Games.RGC.Entity;
using Labs.Games.RGC.Entity.Scenary;
using Labs.Games.RGC.Instancing;

namespace Labs.Games.RGC.Components
{
    public class RockRenderer : DrawableGameComponent
    {
        #region Variables
        /// <summary>
        /// Pool size. Rocks are created once in the constructor and reused by each reset.
        /// </summary>
        private static int SIZE = 128;
        SpriteBatch spriteBatch;
        Random rnd;

        // Rotation Acceleration Counters
        static Vector3 ACCEL_MIN = new Vector3(-100, -100, -100);
        static Vector3 ACCEL_MAX = new Vector3( 100,  100,  100);

        Matrix[] instanceTransforms;
        #endregion
        #region Properties
        public Planetoid AssociatedPlanetoid { get; set; }
        public InstancedModel RockModel { get; set; }
        public RailGunCharlie RGC { get; set; }
        public List<GameEntity> Rocks { get; set; }
        public List<GameEntity> EnabledRocks { get; set; }
        public List<GameEntity> VisibleRocks { get; set; }
        public int Seed { get; set; }
        #endregion

        public RockRenderer(RailGunCharlie game, int seed, Planetoid assocPlanet)
            : base(game)
        {
            this.RGC = game;
            AssociatedPlanetoid = assocPlanet;
            
            Rocks = new List<GameEntity>(SIZE);
            EnabledRocks = new List<GameEntity>(SIZE);
            VisibleRocks = new List<GameEntity>(SIZE);
            for (int i = 0; i < SIZE; i++)
            {
                Rock rock = new Rock(game, 0, AssociatedPlanetoid);
                Rocks.Add(rock);
            }
            EnabledChanged += new EventHandler(RockRenderer_EnabledChanged);
            VisibleChanged += new EventHandler(RockRenderer_VisibleChanged);
        }

        /// <summary>
        /// Pushes this component's Visible flag to every pooled rock, whether or not the last reset
        /// enabled it.
        /// </summary>
        void RockRenderer_VisibleChanged(object sender, EventArgs e)
        {
            foreach (GameEntity entity in Rocks)
            {
                entity.Visible = this.Visible;
            }
        }

        void RockRenderer_EnabledChanged(object sender, EventArgs e)
        {
            foreach (GameEntity entity in Rocks)
            {
                entity.Enabled = this.Enabled;
            }
        }

        public void Reset()
        {
            foreach (Rock rock in Rocks)
            {
                rock.Enabled = false;
                rock.Visible = false;
                // Rocks are taken off the radar here, and ResetRocks does not add them back.
                RGC.Radar.GameEntities.Remove(rock);
            }
        }

        public void ResetRocks(int seed)
        {
            Seed = seed;
            foreach (Rock rock in Rocks)
            {
                rock.Enabled = false;
                rock.Visible = false;
            }
            EnabledRocks.Clear();
            // Reseeding makes the same seed give the same rock count, cluster choices and jitter,
            // as long as the pillar layout is the same.
            rnd = new Random(Seed);
            int rocksLeftOnPillar = -1;
            GameEntity clusterPillar = RGC.RockPillarRenderer.Rocks[rnd.Next(RGC.RockPillarRenderer.Rocks.Count)];
            // With 128 rocks this is 64 plus 0 to 63, so 64 to 127 rocks are placed.
            int rockCount = (Rocks.Count >> 1) + rnd.Next(Rocks.Count >> 1);
            foreach (Rock rock in Rocks)
            {
                // A new pillar is chosen whenever the counter runs out. A draw of 0 or 1 gives
                // that pillar one rock, and a draw of 2 gives it two, because the counter drops
                // once per rock before the next pass checks it.
                if (rocksLeftOnPillar <= 0)
                {
                    // The pillar is drawn from the whole pool, enabled or not.
                    clusterPillar = RGC.RockPillarRenderer.Rocks[rnd.Next(RGC.RockPillarRenderer.Rocks.Count)];
                    rocksLeftOnPillar = rnd.Next(3);
                }
                rocksLeftOnPillar--;
                rock.Visible = true;
                rock.Enabled = true;
                // Initialise gives the rock its own position and properties first; the cluster
                // step below only overrides the position.
                rock.Initialise(rnd.Next(1000000), AssociatedPlanetoid);
                // A rock whose chosen pillar is disabled keeps its position from Initialise, so
                // only pillars placed by the last pillar reset attract rocks.
                if (clusterPillar.Enabled)
                {
                    rock.PositionXY = clusterPillar.PositionXY;
                    // Each axis moves by less than 0.01 from the pillar's spot.
                    rock.PositionXY += new Vector2((float)(rnd.NextDouble() / 100.0) - (float)(rnd.NextDouble() / 100.0), (float)(rnd.NextDouble() / 100.0) - (float)(rnd.NextDouble() / 100.0));
                    rock.TranslatePositionXY();
                }
                EnabledRocks.Add(rock);
                rockCount--;
                if (rockCount < 1)
                {
                    break;
                }
            }
            // This uses the same dark-sky floor as the pillars: if the sky colour's length is
            // under 0.5, a quarter-grey light is used instead.
            Vector3 ambient = new Vector3(AssociatedPlanetoid.SkyColour.X, AssociatedPlanetoid.SkyColour.Y, AssociatedPlanetoid.SkyColour.Z);
            if (ambient.Length() < 0.5f)
            {
                ambient = Vector3.One / 4.0f;
            }
            foreach (InstancedModelPart part in RockModel.ModelParts)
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
            RockModel = Game.Content.Load<InstancedModel>("FBX/Planets/InstanceModels/bolder1");
        }

        #region Updates
        public override void Update(GameTime gameTime)
        {
            #region Update Every Rock
            VisibleRocks.Clear();
            foreach (Rock rock in EnabledRocks)
            {
                if (rock.Enabled)
                {
                    rock.Update(gameTime);
                    // Distance culling is skipped in the planetoid's mutant render mode, where
                    // every enabled rock is drawn.
                    if (rock.DistanceToPlayer < RGC.VisualDistance || AssociatedPlanetoid.RenderMode == Planetoid.RenderModes.mutant)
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
                rs.DepthBufferEnable = true;
                rs.AlphaBlendEnable = false;
                rs.AlphaTestEnable = false;
                // The light direction is the planetoid's position, normalised. The zero check is
                // there because normalising a zero vector yields non-numbers.
                Vector3 lightDirection = AssociatedPlanetoid.Position;
                if (lightDirection != Vector3.Zero)
                {
                    lightDirection.Normalize();
                }
                foreach (InstancedModelPart part in RockModel.ModelParts)
                {
                    part.Effect.Parameters["LightDirection"].SetValue(lightDirection);
                }
                // The buffer is reallocated only when the visible count changes from the previous
                // frame.
                Array.Resize(ref instanceTransforms, VisibleRocks.Count);
                int i = 0;
                foreach (Rock rock in VisibleRocks)
                {				
                    instanceTransforms[i++] = rock.OrientationToPlanet;
                }
                if (i > 0)
                {
                    RockModel.DrawInstances(instanceTransforms, RGC.MatrixContainer.ViewMatrix, RGC.MatrixContainer.ProjectionMatrix);
                }
            }
            base.Draw(gameTime);
        }
        #endregion
    }
}
