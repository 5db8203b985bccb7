/*
 * Collects entities whose shadows should appear this frame and draws them all with one instanced
 * shadow model, using each entity's ShadowMatrix as an instance transform. After every Draw that
 * had entries, the list is cleared, so callers must AddShadow again each frame before Draw.
 * RemoveShadow and Reset affect only entries added since the last draw. Update does nothing beyond
 * the base class.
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
    public class ShadowRenderer : DrawableGameComponent
    {
        /* ------------------------------------------------- */
        #region Member Variables
        private static Vector3 ACCEL_MIN = new Vector3(-100, -100, -100);
        private static Vector3 ACCEL_MAX = new Vector3(100, 100, 100);

        /// <summary>
        /// Only the list's starting capacity; the list grows past 128 if more shadows are added.
        /// </summary>
        private static int SIZE = 128;

        SpriteBatch spriteBatch;
        Random rnd;
        List<GameEntity> removals;
        Matrix[] instanceTransforms;
        /// <summary>
        /// AddShadow does not check for duplicates, so an entity added twice draws two shadow
        /// instances. RemoveShadow removes only the first occurrence.
        /// </summary>
        List<GameEntity> Shadows;
        #endregion
        /* ------------------------------------------------- */
        #region Properties

        public Planetoid AssociatedPlanetoid { get; set; }
        public InstancedModel ShadowModel { get; set; }
        public RailGunCharlie RGC { get; set; }

        /// <summary>
        /// constructor with reasonable defaults but no start values
        /// </summary>
        /// <param name="game"></param>
        public ShadowRenderer(RailGunCharlie game)
            : base(game)
        {
            this.RGC = game;
            
            Shadows = new List<GameEntity>(SIZE);

        }

        #endregion
        /* ------------------------------------------------- */
        #region Initialisation and Loading

        public void Reset()
        {
            Shadows.Clear();
        }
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
              this.ShadowModel = Game.Content.Load<InstancedModel>("FBX/Shadow/shadow");
        
        }

        #endregion
        /* ------------------------------------------------- */
        #region Update and Draw

        public void AddShadow(GameEntity entity)
        {
            Shadows.Add(entity);

        }
        public void RemoveShadow(GameEntity entity)
        {
            Shadows.Remove(entity);
        }


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }


        public override void Draw(GameTime gameTime)
        {

            if (Shadows.Count > 0)
            {
                RenderState rs = GraphicsDevice.RenderState;
                // Shadows are blended over the scene with depth tested but not written, so they do
                // not hide one another.
                rs.DepthBufferWriteEnable = false;
                rs.DepthBufferEnable = true;
                rs.AlphaBlendEnable = true;
                rs.AlphaTestEnable = false;
                // The array length matches the entity count, so no transforms from an earlier,
                // larger frame are drawn.
                Array.Resize(ref instanceTransforms, Shadows.Count);
                int i = 0;

                foreach (GameEntity entity in Shadows)
                {

                    // Each entity supplies its own ShadowMatrix as its instance world matrix.
                    instanceTransforms[i++] = entity.ShadowMatrix;

                }
                if (i > 0)
                {
                    ShadowModel.DrawInstances(instanceTransforms, RGC.MatrixContainer.ViewMatrix, RGC.MatrixContainer.ProjectionMatrix);
                }
                // Emptied after drawing, so a shadow appears only in frames where its entity was
                // added again.
                Shadows.Clear();


            }

            base.Draw(gameTime);
        }

        #endregion

    }
}
