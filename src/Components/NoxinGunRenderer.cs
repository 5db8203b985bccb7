/*
 * Owns a pool of 48 NoxinGun entities, created in the constructor so the pool exists before any
 * content loads. ResetGun hands out the first disabled gun and attaches it to a host entity with
 * an offset. Update advances enabled guns, and Draw renders visible guns within visual distance
 * using one shared model. SetUpGameComponents loads that model and sets fixed lighting values on
 * its effects, so it must run before Draw. A gun becomes free again when it is disabled, either by
 * Reset here or by its own update once its host is disabled.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class NoxinGunRenderer : DrawableGameComponent
    {
        /* ------------------------------------------------- */
        #region Member Variables
        private static bool DEBUG = false;
        private static bool DEBUG_COLLISION = false;

        private static Vector3 ACCEL_MIN = new Vector3(-100, -100, -100);
        private static Vector3 ACCEL_MAX = new Vector3(100, 100, 100);

        /// <summary>
        /// Pool size: ResetGun returns null once all 48 guns are enabled.
        /// </summary>
        private static int SIZE = 48;

        SpriteBatch spriteBatch;

        System.Random rnd;
        #endregion
        /* ------------------------------------------------- */
        #region Properties

        public Planetoid AssociatedPlanetoid { get; set; }
        public Model GunModel { get; set; }
        public RailGunCharlie RGC { get; set; }

        public List<NoxinGun> Guns { get; set; }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="game"></param>
        public NoxinGunRenderer(RailGunCharlie game)
            : base(game)
        {
            this.RGC = game;
            rnd = new System.Random(Environment.TickCount);

            Guns = new List<NoxinGun>(SIZE);
            for (int i = 0; i < SIZE; i++)
            {
                Guns.Add(new NoxinGun(game));
            }
        }
        /// <summary>
        /// reset all the guns
        /// </summary>
        public void Reset()
        {
            // Only the flags are cleared. Host and offset stay until the next NoxinGun.Reset
            // replaces them.
            foreach (NoxinGun gun in Guns)
            {
                gun.Enabled = false;
                gun.Visible = false;

            }
        }
        /// <summary>
        /// Reset a noxin gun to a new position
        /// </summary>
        public NoxinGun ResetGun(Entity.GameEntity assocGE, Matrix offset, bool aimAtPlayer)
        {
            // May be null when every gun is enabled. The null is passed back to the caller
            // unchanged.
            NoxinGun ng = FindFreeNoxinGun();
            if (ng != null)
            {
                ng.Reset(assocGE, offset);
                // Set after Reset because NoxinGun.Reset does not touch AimAtPlayer.
                ng.AimAtPlayer = aimAtPlayer;
            }

            return ng;
        }
        /// <summary>
        /// Find an inactive NoxinGun
        /// </summary>
        /// <returns></returns>
        NoxinGun FindFreeNoxinGun()
        {
            NoxinGun ng = null;
            // First disabled gun in list order, matching the gyro pool's scan.
            foreach (NoxinGun gun in Guns)
            {
                if (gun.Enabled == false)
                {
                    ng = gun;
                    break;
                }
            }
            return ng;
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
            this.GunModel = Game.Content.Load<Model>("FBX/NoxinGun/gun");

            foreach (ModelMesh mesh in this.GunModel.Meshes)
            {
                foreach (Effect currentEffect in mesh.Effects)
                {
                    // These values are set once on the model's shared effects and persist, because
                    // Draw sets only World, View, Projection and LightPosition. The effects must
                    // expose every named parameter used here.
                    currentEffect.Parameters["LightColor"].SetValue(Vector4.One);
                    currentEffect.Parameters["AmbientLightColor"].SetValue(new Vector4(0.05f, 0.05f, 0.1f, 1.0f));
                    currentEffect.Parameters["Shininess"].SetValue(1.0f);
                    currentEffect.Parameters["SpecularPower"].SetValue(4f);
                }
            }
        }

        #endregion
        /* ------------------------------------------------- */
        #region Game Loop
        public override void Update(GameTime gameTime)
        {
            foreach (NoxinGun gun in Guns)
            {
                // A gun's own update can disable it, which takes it out of both update and draw
                // from then on.
                if (gun.Enabled)
                {
                    gun.Update(gameTime);
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            GraphicsDevice.RenderState.DepthBufferEnable = true;

            foreach (NoxinGun gun in Guns)
            {
                // Draw tests Visible plus the distance the gun computed in its last update, not
                // Enabled.
                if ((gun.Visible) && (gun.DistanceToPlayer < RGC.VisualDistance))
                {
                    DrawBumpModel(gun);
                }
            }

            base.Draw(gameTime);
        }


        #endregion
        /* ------------------------------------------------- */
        #region Render Methods

        /// <summary>
        /// draw a noxin gun model
        /// </summary>
        /// <param name="ng"></param>
        public void DrawBumpModel(NoxinGun ng)
        {
            // Copy any parent transforms.
            Matrix[] transforms = new Matrix[GunModel.Bones.Count];
            // Bone transforms are copied again for every gun drawn, into a new array each call.
            GunModel.CopyAbsoluteBoneTransformsTo(transforms);


            Matrix parentPlanetMatrix;

            foreach (ModelMesh mesh in GunModel.Meshes)
            {
                // The gun's whole orientation, offset and host included, acts as the parent of
                // every mesh.
                parentPlanetMatrix = ng.OrientationToPlanet;

                foreach (Effect effect in mesh.Effects)
                {
                    // World is the mesh's absolute bone transform followed by the gun's
                    // orientation, so mesh parts keep their layout relative to the model root.
                    effect.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index] * parentPlanetMatrix);
                    effect.Parameters["View"].SetValue(RGC.MatrixContainer.ViewMatrix);
                    effect.Parameters["Projection"].SetValue(RGC.MatrixContainer.ProjectionMatrix);
                    effect.Parameters["LightPosition"].SetValue(Vector3.Zero);
                }

                // All guns share GunModel's effects. Each gun's parameters overwrite the previous
                // gun's, so they must be set immediately before each mesh.Draw.
                mesh.Draw();

            }
        }

        #endregion
    }
}
