using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;

namespace Labs.Games.RGC.Helper
{
    /// <summary>
    /// Helpers for building render targets the hardware accepts and for drawing models with the
    /// game's view and projection matrices.
    /// </summary>
    public static class Render
    {
        /// <summary>
        /// Builds a render target of the requested size, falling back to the display format when
        /// the requested surface format is not supported as a render target. The multisample type
        /// is checked only when the format passes, so a fallback format keeps the back buffer's
        /// multisample type unchecked.
        /// </summary>
        public static RenderTarget2D CreateRenderTarget(GraphicsDevice device, int numberLevels, SurfaceFormat surface, int width, int height)
        {
            MultiSampleType type = device.PresentationParameters.MultiSampleType;
            if (!GraphicsAdapter.DefaultAdapter.CheckDeviceFormat(DeviceType.Hardware,
                GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Format, TextureUsage.None,
                QueryUsages.None, ResourceType.RenderTarget, surface))
            {   // if surface format not supported, use this device's format
                surface = device.DisplayMode.Format;
            }
            else if (!GraphicsAdapter.DefaultAdapter.CheckDeviceMultiSampleType(DeviceType.Hardware, surface, 
                device.PresentationParameters.IsFullScreen, type))
            {   // if multisampling not supported, don't use it
                type = MultiSampleType.None;
            }

            // create a render target suited to this device
            int newwidth, newheight;
            // The size may be raised to a power of two, made square or capped by the adapter, so
            // the returned target can differ from width and height.
            CheckTextureSize(width, height, out newwidth, out newheight);
            return new RenderTarget2D(device, newwidth, newheight, numberLevels,
                surface, type, 0);
        }

        // convenience function for a full screen render target
        public static RenderTarget2D CreateRenderTarget(GraphicsDevice device, int numberLevels, SurfaceFormat surface)
        {
            MultiSampleType type = device.PresentationParameters.MultiSampleType;
            if (!GraphicsAdapter.DefaultAdapter.CheckDeviceFormat(DeviceType.Hardware,
                GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Format, TextureUsage.None,
                QueryUsages.None, ResourceType.RenderTarget, surface))
            {   // if surface format not supported, use this device's format
                surface = device.DisplayMode.Format;
            }
            else if (!GraphicsAdapter.DefaultAdapter.CheckDeviceMultiSampleType(DeviceType.Hardware, surface,
                device.PresentationParameters.IsFullScreen, type))
            {   // if multisampling not supported, don't use it
                type = MultiSampleType.None;
            }

            // create a render target suited to this device
            int newwidth, newheight;
            CheckTextureSize(device.PresentationParameters.BackBufferWidth, device.PresentationParameters.BackBufferHeight,
                out newwidth, out newheight);
            return new RenderTarget2D(device, newwidth, newheight, numberLevels,
                surface, type, 0);
        }

        /// <summary>
        /// Find the adjusted width and height that will actually work
        /// Useful if we need to create a texture or render target
        /// </summary>
        /// <param name="width">Initial width</param>
        /// <param name="height">Initial height</param>
        /// <param name="newwidth">Returns the suggested width</param>
        /// <param name="newheight">Returns the suggested height</param>
        /// <returns>True if the size had to be adjusted for power-of-two or square-only textures.</returns>
        public static bool CheckTextureSize(int width, int height, out int newwidth, out int newheight)
        {
            // Querying the default adapter's hardware capabilities, not the given device, means
            // both checks describe the primary adapter.
            bool resized = false;

            GraphicsDeviceCapabilities caps = GraphicsAdapter.DefaultAdapter.GetCapabilities(DeviceType.Hardware);
            if (caps.TextureCapabilities.RequiresPower2)
            {
                resized = true;
                // Rounds up to the next power of two: a width of 800 gives log2 of about 9.64,
                // ceiling 10, so 1024. Zero or negative input makes the logarithm undefined.
                double tmp = Math.Ceiling(Math.Log(width) / Math.Log(2));
                width = (int)Math.Pow(2, tmp);

                tmp = Math.Ceiling(Math.Log(height) / Math.Log(2));
                height = (int)Math.Pow(2, tmp);
            }
            if (caps.TextureCapabilities.RequiresSquareOnly)
            {
                resized = true;
                // Square-only textures take the larger side, so 1024 by 512 becomes 1024 by 1024.
                width = Math.Max(width, height);
                height = width;
            }

            // Capping at the maximum happens last and does not set the returned flag, so a clamped
            // size can still return false.
            newwidth = Math.Min(caps.MaxTextureWidth, width);
            newheight = Math.Min(caps.MaxTextureHeight, height);

            return resized;
        }

        /// <summary>
        /// Draws with the model's own alpha unchanged.
        /// </summary>
        public static void DrawModel(RailGunCharlie game, Model m, Matrix world, Vector3 position)
        {
            DrawModel(game, m, world, position, 1.0f);
        }

        /// <summary>
        /// Draws a 3D model.
        /// </summary>
        /// <param name="game">
        /// The game, providing the GraphicsDevice and the view and projection matrices.</param>
        /// <param name="m">
        /// The 3d model object.</param>
        /// <param name="world">
        /// The model's world matrix.</param>
        /// <param name="position">
        /// The model's position.</param>
        /// <param name="alphaAttenuation">
        /// Factor applied to each effect's alpha while drawing.</param>
        public static void DrawModel(RailGunCharlie game, Model m, Matrix world, Vector3 position, float alphaAttenuation)
        {
            Matrix[] transforms = new Matrix[m.Bones.Count];
            m.CopyAbsoluteBoneTransformsTo(transforms);

            // Blending starts off for each call and is switched on by the first effect whose
            // scaled alpha is not exactly 1, then stays on for the rest of the model.
            game.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            game.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            game.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;

            // draw the model. A model can have multiple meshes, so loop.
            foreach (ModelMesh modelMesh in m.Meshes)
            {
                // Need to save alpha...
                float[] alphas = new float[modelMesh.Effects.Count];
                int i = 0;
                foreach (BasicEffect beffectTmp in modelMesh.Effects )
                {
                    // The attenuated alphas are written into shared effects, so the originals are
                    // saved here and restored after drawing. Without that, repeated draws would
                    // compound the factor, for example 0.5 then 0.25.
                    alphas[i++] = beffectTmp.Alpha;
                }

                // This is where the mesh's position in world space is calculated.
                // You could do calculations to rotate or move the mesh here.
                Matrix meshWorld = transforms[modelMesh.ParentBone.Index] * world
                    * Matrix.CreateTranslation(position);

                // assign effects to the model
                foreach (BasicEffect beffect in modelMesh.Effects)
                {
                    beffect.EnableDefaultLighting();
                    // The light points along the model's position vector; at the origin, where that
                    // vector cannot be normalized, the default light's direction stays.
                    if (position != Vector3.Zero)
                        beffect.DirectionalLight0.Direction = Vector3.Normalize(position);
                    beffect.DirectionalLight0.Enabled = true;

                    beffect.Alpha = beffect.Alpha * alphaAttenuation;

                    if (beffect.Alpha != 1)
                    {
                        game.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                        game.GraphicsDevice.RenderState.SourceBlend =Blend.SourceAlpha;
                        // Color uses standard source-alpha blending while the alpha channel adds
                        // the full source alpha.
                        game.GraphicsDevice.RenderState.AlphaSourceBlend = Blend.One; 
                        game.GraphicsDevice.RenderState.DestinationBlend =Blend.InverseSourceAlpha; 
                        game.GraphicsDevice.RenderState.AlphaDestinationBlend =Blend.InverseSourceAlpha;
                        game.GraphicsDevice.RenderState.BlendFunction =BlendFunction.Add; 
                    }
                    
                    // Use the matrices provided
                    beffect.View = game.MatrixContainer.ViewMatrix;
                    beffect.Projection = game.MatrixContainer.ProjectionMatrix;
                    beffect.World = meshWorld;
                }
                // Draw the mesh, using the effects set above.
                modelMesh.Draw();

                // restore alphas
                i = 0;
                foreach (BasicEffect beffect in modelMesh.Effects)
                {
                    beffect.Alpha = alphas[i++];
                }
            }
        }

        /// <summary>
        /// Draws a 3D model.
        /// </summary>
        /// <param name="game">
        /// The game, providing the view and projection matrices.</param>
        /// <param name="model">
        /// The 3d model object.</param>
        /// <param name="world">
        /// The model's world matrix.</param>
        /// <param name="position">
        /// The model's position.</param>
        public static void DrawBumpModel(RailGunCharlie game, Model model, Matrix world, Vector3 position)
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            // draw the model. A model can have multiple meshes, so loop.
            foreach (ModelMesh modelMesh in model.Meshes)
            {
                // This is where the mesh's position in world space is calculated.
                // You could do calculations to rotate or move the mesh here.
                Matrix meshWorld = transforms[modelMesh.ParentBone.Index] * world
                    * Matrix.CreateTranslation(position);

                // assign effects to the model
                foreach (Effect effect in modelMesh.Effects)
                {
                    effect.Parameters["World"].SetValue(meshWorld);
                    effect.Parameters["View"].SetValue(game.MatrixContainer.ViewMatrix);
                    effect.Parameters["Projection"].SetValue(game.MatrixContainer.ProjectionMatrix);
                    // The light sits at the world origin for every mesh.
                    effect.Parameters["LightPosition"].SetValue(Vector3.Zero);
                }

                // Draw the mesh, using the effects set above.
                modelMesh.Draw();
            }
        }

        /// <summary>
        /// Draws a 3D model.
        /// </summary>
        /// <param name="model">
        /// The 3d model object.</param>
        /// <param name="textureOffset">
        /// </param>
        /// <param name="normalMapOffset">
        /// </param>
        /// <param name="ambientLightColor">
        /// </param>
        /// <param name="lightColour">
        /// </param>
        /// <param name="lightPosition">
        /// </param>
        public static void DrawBumpModelParameterised(RailGunCharlie game, Model model, Matrix world, Vector3 position, Vector2 textureOffset, Vector2 normalMapOffset, Vector4 ambientLightColor, Vector4 lightColour, Vector3 lightPosition,
            float alpha, float shininess, float specularPower)
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            // draw the model. A model can have multiple meshes, so loop.
            foreach (ModelMesh modelMesh in model.Meshes)
            {
                // This is where the mesh's position in world space is calculated.
                // You could do calculations to rotate or move the mesh here.
                Matrix meshWorld = transforms[modelMesh.ParentBone.Index] * world
                    * Matrix.CreateTranslation(position);

                // assign effects to the model
                foreach (Effect effect in modelMesh.Effects)
                {
                    effect.Parameters["World"].SetValue(meshWorld);
                    effect.Parameters["View"].SetValue(game.MatrixContainer.ViewMatrix);
                    effect.Parameters["Projection"].SetValue(game.MatrixContainer.ProjectionMatrix);
                    effect.Parameters["TextureOffset"].SetValue(textureOffset);
                    effect.Parameters["AmbientLightColor"].SetValue(ambientLightColor);
                    effect.Parameters["LightColor"].SetValue(lightColour);
                    effect.Parameters["LightPosition"].SetValue(lightPosition);
                    effect.Parameters["Shininess"].SetValue(shininess);
                    effect.Parameters["SpecularPower"].SetValue(specularPower);
                    effect.Parameters["Alpha"].SetValue(alpha);
                    effect.Parameters["NormalMapOffset"].SetValue(normalMapOffset);
                }

                // Draw the mesh, using the effects set above.
                modelMesh.Draw();
            }
        }
    }
}
