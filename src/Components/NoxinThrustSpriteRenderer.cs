/*
 * Pools 64 thrust sprites on one planetoid and draws the live ones in a single instanced call. The
 * spawn methods start the first disabled sprite at a given position with random parameters. Update
 * advances sprites that are both enabled and visible, keeps those within visual distance and
 * disables the rest, which frees them for reuse. Draw sends each kept sprite's orientation as one
 * instance transform. SetUpGameComponents must load the instanced model before Draw runs with any
 * sprites.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Labs.Games.RGC.Instancing;
using Labs.Games.RGC.Entity;

namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class NoxinThrustSpriteRenderer : DrawableGameComponent
    {
        /* ------------------------------------------------- */
        #region Member Variables
        private static int SIZE = 64;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Reused across frames and resized to the number of sprites kept for drawing.
        /// </summary>
        Matrix[] instanceTransforms;

        #endregion
        /* ------------------------------------------------- */
        #region Properties

        public Planetoid AssociatedPlanetoid { get; set; }
        public InstancedModel ThrustSpriteModel { get; set; }
        public RailGunCharlie RGC { get; set; }

        /// <summary>
        /// Holds only ThrustSprite objects. The spawn loops cast each entry back to ThrustSprite in
        /// their foreach.
        /// </summary>
        public List<GameEntity> ThrustSprites { get; set; }
        public List<GameEntity> EnabledThrustSprites { get; set; }
        

        /// <summary>
        /// constructor with reasonable defaults but no start values
        /// </summary>
        /// <param name="game"></param>
        public NoxinThrustSpriteRenderer(RailGunCharlie game, Planetoid assocPlanet)
            : base(game)
        {
            this.RGC = game;
            AssociatedPlanetoid = assocPlanet;
            ThrustSprites = new List<GameEntity>(SIZE);
            EnabledThrustSprites = new List<GameEntity>(SIZE);
            for (int i = 0; i < SIZE; i++)
            {
                ThrustSprites.Add(new ThrustSprite(game));

            }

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
            this.ThrustSpriteModel = Game.Content.Load<InstancedModel>("FBX/Noxin/thruster/thrustsprite");
        }

        #endregion
        /* ------------------------------------------------- */
        #region Update and Draw

        public override void Update(GameTime gameTime)
        {
            // Rebuilt every frame, so Draw sees only sprites kept by the latest Update.
            EnabledThrustSprites.Clear();

            foreach (GameEntity ts in ThrustSprites)
            {
                if ((ts.Enabled) && (ts.Visible))
                {
                    ts.Update(gameTime);
                    // Distance is checked after the sprite's update, so it uses this frame's
                    // position. Out-of-range sprites are disabled and hidden, which returns them
                    // to the pool.
                    if (ts.DistanceToPlayer < RGC.VisualDistance)
                    {
                        EnabledThrustSprites.Add(ts);
                    }
                    else
                    {
                        ts.Enabled = false;
                        ts.Visible = false;
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// draw thrust sprites
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {

            if (EnabledThrustSprites.Count > 0)
            {
                RenderState rs = GraphicsDevice.RenderState;
                rs.DepthBufferEnable = true;
                // Depth is tested but not written, and blending is on, so overlapping translucent
                // sprites do not cut each other out.
                rs.DepthBufferWriteEnable = false;
                rs.AlphaBlendEnable = true;
                rs.AlphaTestEnable = false;
                // The array length is set to exactly the kept count, so no stale entries from an
                // earlier frame are drawn. For example, 10 sprites last frame and 7 now gives 7
                // transforms.
                Array.Resize(ref instanceTransforms, EnabledThrustSprites.Count);
                int i = 0;

                foreach (GameEntity t in EnabledThrustSprites)
                {
                    // The instance transforms replace the world transform,
                    // so we must compute the absolute transform from geometry to world space.
                    // We then draw into world space, with instancing
                    instanceTransforms[i++] = t.OrientationToPlanet;
                }

                ThrustSpriteModel.DrawInstances(instanceTransforms, RGC.MatrixContainer.ViewMatrix, RGC.MatrixContainer.ProjectionMatrix);

            }

            base.Draw(gameTime);
        }

        #endregion
        /* ------------------------------------------------- */
        #region Thrust Sprites and Spawn

        /// <summary>
        /// spawn a thruster sprite
        /// </summary>
        /// <param name="startPosition"></param>
        public void SpawnThrustSprite(Vector3 startPosition)
        {
            foreach (ThrustSprite sprite in ThrustSprites)
            {
                if (sprite.Enabled == false)
                {

                    // The second argument falls in [0, 2) and the last in [0.25, 2.25).
                    sprite.Spawn(startPosition, RGC.Rnd.NextDouble() * 2, AssociatedPlanetoid, 0.25f + ((float)RGC.Rnd.NextDouble() * 2.0f));

                    // Only one sprite is started per call.
                    break;
                }
            }
        }

        /// <summary>
        /// spawn a thruster sprite with attenuated acceleration
        /// </summary>
        /// <param name="startPosition"></param>
        public void SpawnThrustSpriteAttenuateAcceleration(Vector3 startPosition, float attenuation)
        {
            foreach (ThrustSprite sprite in ThrustSprites)
            {
                if (sprite.Enabled == false)
                {

                    sprite.Spawn(startPosition, RGC.Rnd.NextDouble() * 2,  AssociatedPlanetoid, 0.25f + ((float)RGC.Rnd.NextDouble() * 2.0f));
                    // Applied after Spawn so it scales whatever Acceleration the spawn set. An
                    // attenuation of 0.5 halves it.
                    sprite.Acceleration *= attenuation;

                    break;
                }
            }
        }


        #endregion


    }
}
