using System;
using System.Collections.Generic;

using Labs.Games.RGC.Entity;
using Labs.Games.RGC.Instancing;
using Labs.Games.RGC.Entity.WeaponEffects;
using Labs.Games.RGC.Helper;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Labs.Games.RGC.Components
{

    /// <summary>
    /// A drawable game component that controls the in-game enemy type Winkle.
    /// This class is derived from Microsoft's own DrawableGameComponent
    /// </summary>
    public class WinkleRenderer : DrawableGameComponent
    {
        private SpriteBatch spriteBatch;
        private static Vector3 ACCEL_MIN = new Vector3(-100, -100, -100);
        private static Vector3 ACCEL_MAX = new Vector3(100, 100, 100);
        /// <summary>
        /// This sets the fixed pool size. No more than 32 Winkles are ever alive at once, and any
        /// spawn asked for beyond that is dropped.
        /// </summary>
        private static int SIZE = 32;

        /// <summary>
        /// Gets or sets the associated planetoid
        /// </summary>
        public Planetoid AssociatedPlanetoid
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the instanced winkle model
        /// </summary>
        public InstancedModel WinkleModel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the list of Winkles
        /// </summary>
        public List<GameEntity> Winkles
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the list of enabled Winkles
        /// </summary>
        public List<GameEntity> EnabledWinkles
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the list of visible Winkles
        /// </summary>
        public List<GameEntity> VisibleWinkles
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the rng seed
        /// </summary>
        public int Seed
        {
            get;
            set;
        }


        public RailGunCharlie RGC
        {
            get;
            set;
        }

        private System.Random rnd;

        public WinkleRenderer(RailGunCharlie game, int seed, Planetoid assocPlanet)
            : base(game)
        {
            this.RGC = game;
            this.AssociatedPlanetoid = assocPlanet;

            Winkles = new List<GameEntity>(SIZE);
            EnabledWinkles = new List<GameEntity>(SIZE);
            VisibleWinkles = new List<GameEntity>(SIZE);
            removals = new List<GameEntity>(SIZE);

            // The whole pool is created once and registered with the radar up front. Winkles are
            // reused by toggling Enabled, never by making new objects.
            for (int i = 0; i < SIZE; i++)
            {
                GameEntity gameEntity = new Winkle(game);
                gameEntity.Name = "Winkle";
                gameEntity.CanUseName = true;
                this.Winkles.Add(gameEntity);
                gameEntity.RadarColour = Color.Red;
                gameEntity.RadarSpriteScale = 0.5f;
                this.RGC.Radar.GameEntities.Add(gameEntity);   
            }
        }

        /// <summary>
        /// Method for reseting
        /// </summary>
        public void Reset()
        {
            // Clearing EnabledWinkles and disabling every pooled Winkle go together. Otherwise
            // Update would keep iterating Winkles that are stale.
            EnabledWinkles.Clear();
            foreach (Winkle winkle in this.Winkles)
            {
                winkle.Enabled = false;
                winkle.Visible = false;
            }
        }

        /// <summary>
        /// Method for reseting the win of enemies-
        /// This is the function that generates the Winkles at the beggining of the level
        /// </summary>
        /// <param name="seed"></param>
        public void ResetWinkles(int seed)
        {
            this.Seed = seed;
            foreach (Winkle winkle in this.Winkles)
            {
                winkle.Enabled = false;
                winkle.Visible = false;
            }
            EnabledWinkles.Clear();

            // The group layout (counts and chosen rocks) is reproducible from Seed. Positions
            // inside a group use the shared RGC.Rnd, so they are not reproducible.
            this.rnd = new System.Random(this.Seed);

            {
                // we add a random number of groups of Winkle from 2 to 3 more difficulty->more groups
                int groupCount = (2 + rnd.Next((int)(this.RGC.LevelManager.LevelDifficulty * 3.0f)));

                // With LevelDifficulty at 1.0 this gives 2 to 4 groups, and each group has 4 to 7
                // Winkles. If difficulty * 3 truncates to 0, Next(0) returns 0 and the minimum is
                // used.
                for (int group = 0; group < groupCount; group++)
                {
                    //on each group we have at least 4 Winkles, more difficulty->more Winkles
                    int groupSize = (4 + rnd.Next((int)(this.RGC.LevelManager.LevelDifficulty * 4f)));

                    //we spawn a new Winkle group starting from a randomly chosen rock
                    //the rock is GameEntity, but D'oh, the process will work fine.
                    GameEntity chosenRock = this.RGC.RockPillarRenderer.Rocks[rnd.Next(this.RGC.RockPillarRenderer.Rocks.Count)];

                    // Each group spawns beside a rock and also uses that rock as its passive
                    // target, so it gathers around it.
                    ResetWinkleGroup(chosenRock, groupSize);

                }

                //utilize the lighting of the planetoid for coloration
                Vector3 skyColour = new Vector3(AssociatedPlanetoid.SkyColour.X, AssociatedPlanetoid.SkyColour.Y, AssociatedPlanetoid.SkyColour.Z);

                //  the planet's sky color may be too dim if it is being viewed when not in sunlight
                if (skyColour.Length() < 0.5f)
                    skyColour = Vector3.One / 4;

                // The diffuse light is set on the shared model parts, so it affects every Winkle
                // instance together.
                foreach(InstancedModelPart modelPart in WinkleModel.ModelParts)
                modelPart.Effect.Parameters["DiffuseLight"].SetValue(skyColour);

            }
        }

        /// <summary>
        /// Generate a group of Winkles, each Winkle of the group will head in the direction of the passiveTarget
        /// </summary>
        /// <param name="passiveTarget">The GameEntity to where the group should head</param>
        /// <param name="groupSize">How big the group will get</param>
        public void ResetWinkleGroup(GameEntity passiveTarget, int groupSize)
        {
            ResetWinkleGroup(passiveTarget, groupSize, passiveTarget);
        }

        /// <summary>
        /// Generate a group of Winkles, the Winkle of the group will follow a start target
        /// </summary>
        /// <param name="startTarget">The GameEntity near where the Winkles will spawn</param>
        /// <param name="groupSize">How big the group will get</param>
        /// <param name="passiveTarget">The GameEntity where the Winkles will head towards after spawning</param>
        public void ResetWinkleGroup(GameEntity startTarget, int groupSize, GameEntity passiveTarget)
        {
            for (int i = 0; i < groupSize; i++)
            {
                // When the pool is used up this returns null, and the rest of the group is skipped
                // without any error.
                Winkle winkle = FindFreeWinkle();
                if (winkle != null)
                {
                    // This local rnd hides the seeded field on purpose in effect: these draws come
                    // from the game-wide generator.
                    System.Random rnd = this.RGC.Rnd;

                    //we subtract RGC.LevelManager.LevelDifficulty as harder level-> greater Winkle groups
                    float maxDistance = (float)rnd.NextDouble() * 0.025f * (1.0f - this.RGC.LevelManager.LevelDifficulty);

                    //Modulate the near Position and put the Winkle in - we don't want the Winkles to fall "onto the rock" 
                    //we put them in a small maxDistance distance from startTarget
                    winkle.Reset(startTarget.PositionXY +
                        new Vector2(
                        (float)rnd.NextDouble() * maxDistance - (float)rnd.NextDouble() * maxDistance,
                        (float)rnd.NextDouble() * maxDistance - (float)rnd.NextDouble() * maxDistance
                        ),
                        this.AssociatedPlanetoid,
                        passiveTarget);

                    //put a random altitude (from -100 to 100) then add the start target altitude
                    winkle.Altitude = startTarget.Altitude + rnd.Next(100) - rnd.Next(100);
                    // This gives a small random initial drift, with each axis in about ±0.01.
                    winkle.PositionXYAcceleration = new Vector2((float)(rnd.NextDouble() * 0.01f - rnd.NextDouble() * 0.01f), (float)(rnd.NextDouble() * 0.01f - rnd.NextDouble() * 0.01f));
                    this.RGC.LevelManager.SpawnMaterialisationCloud(winkle.PositionXY, winkle.Altitude,winkle);
                    // Only Winkles added here are updated and drawn. The Enabled flag alone does
                    // not make a Winkle move.
                    EnabledWinkles.Add(winkle);
                }
            }
        }


        /// <summary>
        /// For (obviously) finding a free (not enabled) winkle
        /// </summary>
        /// <returns></returns>
        public Winkle FindFreeWinkle()
        {
            // This is a linear scan that returns the first disabled Winkle, or null when all 32
            // are in use.
            Winkle freeWinkle = null;
            foreach (Winkle w in Winkles)
            {
                if (!w.Enabled)
                {
                    freeWinkle = w;
                    break;
                }
            }
            return freeWinkle;
        }


        /// <summary>
        /// Method for intializing
        /// </summary>
        public override void Initialize()
        {

            base.Initialize();
        }

        /// <summary>
        /// Load the InstancedModel
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            this.WinkleModel = Game.Content.Load<InstancedModel>("FBX/NoxinDropPod/winkle");
            base.LoadContent();
        }

        List<GameEntity> removals;

        /// <summary>
        /// Update our EnabledWinkles/VisibleWinkles lists and call upon the Winkles to Update
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // Winkles that die during the loop are collected first and removed afterwards, because
            // removing them from EnabledWinkles while the foreach runs would throw.
            removals.Clear();
            VisibleWinkles.Clear();
            foreach (Winkle winkle in EnabledWinkles)
            {
                // Enabled is checked again after Update because Update can disable a Winkle that
                // gets killed this frame.
                if (winkle.Enabled)
                    winkle.Update(gameTime);
                if (winkle.Enabled == true)
                {
                    if (winkle.DistanceToPlayer < this.RGC.VisualDistance)
                    {

                        VisibleWinkles.Add(winkle);
                    }

                }
                else
                    removals.Add(winkle);

            }
            foreach (Winkle w in removals)
                EnabledWinkles.Remove(w);
            base.Update(gameTime);

        }

        Matrix[] instanceTransforms;

        /// <summary>
        /// Method for drawing
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            if (VisibleWinkles.Count > 0)
            {

                RenderState rs = GraphicsDevice.RenderState;
                rs.DepthBufferWriteEnable = true;
                rs.DepthBufferEnable = true;
                rs.AlphaBlendEnable = false;
                rs.AlphaTestEnable = false;
                Vector3 lightDirection = AssociatedPlanetoid.Position;
                // Normalizing a zero vector would produce NaN, so a planet at the origin keeps a
                // zero light direction.
                if (this.AssociatedPlanetoid.Position != Vector3.Zero)
                {
                    lightDirection.Normalize();
                }
                foreach (InstancedModelPart modelPart in WinkleModel.ModelParts)
                {
                    modelPart.Effect.Parameters["LightDirection"].SetValue(lightDirection);
                }
                // The transform array grows or shrinks to match the visible count each frame.
                // Array.Resize creates the array the first time, when it is null.
                Array.Resize<Matrix>(ref this.instanceTransforms, VisibleWinkles.Count);

                int index = 0;
                foreach (Winkle winkle in VisibleWinkles)
                {
                    this.instanceTransforms[index++] = winkle.OrientationToPlanet;
                }

                if (index > 0)
                    this.WinkleModel.DrawInstances(
                    this.instanceTransforms,
                   this.RGC.MatrixContainer.ViewMatrix,
                    this.RGC.MatrixContainer.ProjectionMatrix);

            }
            base.Draw(gameTime);
        }
    }
}
