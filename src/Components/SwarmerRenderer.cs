/*
 * Owns a fixed pool of 32 swarmers, all created and registered with the radar at construction, and
 * brings groups of them into play around randomly chosen rock pillars. EnabledSwarmers is the live
 * subset that Update drives each frame and that swarmers read for their overlap pushes.
 * VisibleSwarmers is rebuilt from it each frame by distance to the player and drawn by Draw in one
 * instanced call. LoadContent must run before ResetSwarmers, which sets a lighting parameter on
 * the loaded model.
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
using Labs.Games.RGC.Entity.WeaponEffects;
using Labs.Games.RGC.Helper;
using Labs.Games.RGC.Instancing;

namespace Labs.Games.RGC.Components
{
    public class SwarmerRenderer : Microsoft.Xna.Framework.DrawableGameComponent
    {
        SpriteBatch spriteBatch;

        public Planetoid AssociatedPlanetoid { get; set; }
        public InstancedModel SwarmerModel { get; set; }
        private static Vector3 ACCEL_MIN = new Vector3(-100, -100, -100);
        private static Vector3 ACCEL_MAX = new Vector3(100, 100, 100);

        Random rnd;

        private List<Entity.GameEntity> removals;
        private Matrix[] instanceTransforms;
        /// <summary>
        /// Pool size: every swarmer that can ever be active is one of these instances.
        /// </summary>
        private static int SIZE = 32;

        public RailGunCharlie RGC { get; set; }
        public List<Entity.GameEntity> Swarmers { get; set; }
        public List<Entity.GameEntity> EnabledSwarmers { get; set; }
        public List<Entity.GameEntity> VisibleSwarmers { get; set; }
        public int Seed { get; set; }

        public SwarmerRenderer(RailGunCharlie game, int seed, Planetoid assocPlanet)
            : base(game)
        {
            this.RGC = game;
            this.AssociatedPlanetoid = assocPlanet;
            Swarmers = new List<Entity.GameEntity>(SIZE);
            EnabledSwarmers = new List<Entity.GameEntity>(SIZE);
            VisibleSwarmers = new List<Entity.GameEntity>(SIZE);
            removals = new List<Entity.GameEntity>(SIZE);

            for (int i = 0; i < SIZE; i++)
            {
                Entity.GameEntity swarm = new Swarmer(game, Swarmer.Types.Standard);
                swarm.Name = "Ziggy";
                swarm.CanUseName = true;
                Swarmers.Add(swarm);
                swarm.RadarColour = Color.Red;
                swarm.RadarSpriteScale = 0.5f;
                RGC.Radar.GameEntities.Add(swarm);
            }

        }

        /// <summary>
        /// Hides the whole pool and empties the live list without spawning anything.
        /// </summary>
        public void Reset()
        {
            EnabledSwarmers.Clear();
            foreach (Swarmer s in Swarmers)
            {
                s.Enabled = false;
                s.Visible = false;
            }
        }

        public void ResetSwarmers(int seed)
        {
            Seed = seed;

            foreach (Swarmer s in Swarmers)
            {
                s.Enabled = false;
                s.Visible = false;
            }

            EnabledSwarmers.Clear();

            // Group count, group sizes and rock choices come from this generator seeded with seed,
            // so the same seed repeats them. Spawn offsets use the shared RGC.Rnd and vary.
            // Random.Next(0) returns 0.
            rnd = new Random(Seed);
            // At difficulty 1 this gives at most 4 groups of 7, which is 28 swarmers within the
            // pool of 32. At difficulty 0.5 it always gives 2 groups of 4 or 5.
            int groups = 2+rnd.Next((int)(RGC.LevelManager.LevelDifficulty*3));
            for (int i = 0; i < groups; i++)
            {
                int count = 4+rnd.Next((int)(RGC.LevelManager.LevelDifficulty*4));
                // RockPillarRenderer.Rocks must hold at least one rock here.
                Entity.GameEntity target = RGC.RockPillarRenderer.Rocks[rnd.Next(RGC.RockPillarRenderer.Rocks.Count)];
                ResetSwarmerGroup(target, count);
            }

            Vector3 skyColour = new Vector3(AssociatedPlanetoid.SkyColour.X, AssociatedPlanetoid.SkyColour.Y, AssociatedPlanetoid.SkyColour.Z);
            // A sky colour shorter than 0.5 is replaced by a grey of 0.25 per channel for the
            // model's diffuse light.
            if (skyColour.Length() < 0.5f)
            {
                skyColour = Vector3.One / 4;
            }

            foreach (InstancedModelPart part in SwarmerModel.ModelParts)
            {
                part.Effect.Parameters["DiffuseLight"].SetValue(skyColour);
            }

        }

        public void ResetSwarmerGroup(Entity.GameEntity passiveTarget, int groupSize)
        {
            ResetSwarmerGroup(passiveTarget, groupSize, passiveTarget);
        }

        /// <summary>
        /// Each spawned swarmer starts near startTarget and later falls back to passiveTarget. When
        /// the pool is full, FindFreeSwarmer returns null and that swarmer is skipped, so a group
        /// can come out smaller than groupSize.
        /// </summary>
        public void ResetSwarmerGroup(Entity.GameEntity startTarget, int groupSize, Entity.GameEntity passiveTarget)
        {
            for (int i = 0; i < groupSize; i++)
            {
                Swarmer swarm = FindFreeSwarmer();
                if (swarm != null)
                {
                    Random rnd = RGC.Rnd;

                    // Each axis offset is the difference of two draws, so it lies strictly between
                    // -maxOff and maxOff. maxOff is below 0.1*(1 - difficulty), so under 0.05 XY
                    // units at difficulty 0.5, and at difficulty 1 the whole group starts on one
                    // point.
                    float maxOff = (float)rnd.NextDouble() * 0.1f * (1f - RGC.LevelManager.LevelDifficulty);
                    swarm.Reset(startTarget.PositionXY 
                        + new Vector2((float)rnd.NextDouble() * maxOff - (float)rnd.NextDouble() * maxOff,  (float)rnd.NextDouble() * maxOff - (float)rnd.NextDouble() * maxOff),
                        AssociatedPlanetoid, passiveTarget);
                    RGC.LevelManager.SpawnMaterialisationCloud(swarm.PositionXY, swarm.Altitude, swarm);
                    EnabledSwarmers.Add(swarm);
                }
            }
        }

        /// <summary>
        /// Returns the first disabled swarmer in pool order, or null when all are enabled.
        /// </summary>
        public Swarmer FindFreeSwarmer()
        {
            Swarmer ret = null;
            foreach (Swarmer swarm in Swarmers)
            {
                if (!swarm.Enabled)
                {
                    ret = swarm;
                    break;
                }
            }
            return ret;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            SwarmerModel = Game.Content.Load<InstancedModel>("FBX/NoxinSwarmer/swarmer");

            base.LoadContent();
        }

        /// <summary>
        /// Removals are collected and applied after the loop, because removing from EnabledSwarmers
        /// while enumerating it would throw. A swarmer killed during its own update is removed in
        /// the same frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            this.removals.Clear();
            this.VisibleSwarmers.Clear();
            foreach (Swarmer s in this.EnabledSwarmers)
            {
                if (s.Enabled)
                {
                    s.Update(gameTime);
                }

                if (s.Enabled)
                {
                    // Only swarmers within the visual distance are drawn.
                    if (s.DistanceToPlayer < this.RGC.VisualDistance)
                    {
                        this.VisibleSwarmers.Add(s);
                    }
                }
                else
                {
                    this.removals.Add(s);
                }
            }
            foreach (Swarmer s in this.removals)
            {
                this.EnabledSwarmers.Remove(s);
            }


            

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {

            if (VisibleSwarmers.Count > 0)
            {
                RenderState rs = GraphicsDevice.RenderState;
                rs.DepthBufferWriteEnable = true;
                rs.DepthBufferEnable = true;
                rs.AlphaBlendEnable = false;
                rs.AlphaTestEnable = false;

                // The light direction is the normalised planet position. The zero check avoids
                // normalising a zero vector, which would give NaN components.
                Vector3 lightDirection = AssociatedPlanetoid.Position;
                if (lightDirection != Vector3.Zero)
                {
                    lightDirection.Normalize();
                }

                foreach (InstancedModelPart part in SwarmerModel.ModelParts)
                {
                    part.Effect.Parameters["LightDirection"].SetValue(lightDirection);
                }

                // The transform array is resized to the visible count on each draw; on the first
                // draw it is null, and Array.Resize creates it.
                Array.Resize(ref instanceTransforms, VisibleSwarmers.Count);
                int i = 0;
                foreach (Swarmer s in VisibleSwarmers)
                {
                    // Each swarmer's OrientationToPlanet serves as its instance transform.
                    instanceTransforms[i++] = s.OrientationToPlanet;
                }

                if (i > 0)
                {
                    SwarmerModel.DrawInstances(instanceTransforms, RGC.MatrixContainer.ViewMatrix, RGC.MatrixContainer.ProjectionMatrix);
                }
            }

            

            base.Draw(gameTime);
        }


    }
}
