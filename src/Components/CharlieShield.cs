/*
 * Draws a translucent plasma shield around the player's rail gun and fades it out over time.
 * LoadContent loads the shield model, puts a custom plasma effect on its first mesh part and binds
 * the noise and filament textures to it once. Each frame, Update lowers Alpha by the elapsed
 * seconds and either hides the component or passes a time value and the alpha to the effect. Draw
 * then places the mesh using the rail gun's orientation and its planetoid's position. Alpha starts
 * at 1, so the shield fades out over one second, and setting Alpha above zero again makes it
 * visible on the next Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Labs.Games.RGC.Helper;

namespace Labs.Games.RGC.Components
{
    public class CharlieShield : DrawableGameComponent
    {
        Model geosphere;
        Effect effect;
        EffectParameter effect_world;
        EffectParameter effect_wvp;
        EffectParameter effect_noise;
        EffectParameter effect_filament;
        EffectParameter effect_ticks;
        EffectParameter effect_alpha;

        Texture2D filamentTex;
        Texture2D plasmaTex;
        float alpha;

        RailGunCharlie rgc;

        public float Alpha
        {
            get { return alpha; }
            set { alpha = value; }
        }

        public RailGunCharlie RGC
        {
            get { return rgc; }
            set { rgc = value; }
        }

        public CharlieShield(RailGunCharlie game)
            : base(game)
        {
            RGC = game;
            Alpha = 1.0f;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            geosphere = Game.Content.Load<Model>("FBX/Charlie/shield");
            ModelAdjuster.SetModelMeshAlpha(geosphere, "GeoSphere01", 0.9999f);

            effect = Game.Content.Load<Effect>("fx/plasma_v2_ps_3_0");
            plasmaTex = Game.Content.Load<Texture2D>("FBX/Charlie/plasmanoise");
            filamentTex = Game.Content.Load<Texture2D>("FBX/Charlie/filaments2");

            // Parameter handles are cached once so Update and Draw can set values without looking
            // them up by name each frame; these names must match the ones declared in the effect.
            effect_world = effect.Parameters["world"];
            effect_wvp = effect.Parameters["wvp"];
            effect_noise = effect.Parameters["noise_texture"];
            effect_filament = effect.Parameters["filament_texture"];
            effect_ticks = effect.Parameters["ticks"];
            effect_alpha = effect.Parameters["Alpha"];

            // The textures never change, so they are bound once here rather than per frame.
            effect.CurrentTechnique = effect.Techniques["plasma"];
            effect_noise.SetValue(plasmaTex);
            effect_filament.SetValue(filamentTex);

            // Only the first part of the first mesh gets the plasma effect, and Draw renders only
            // Meshes[0].
            geosphere.Meshes[0].MeshParts[0].Effect = effect;

            base.LoadContent();
        }

        public void SetUpGameComponents()
        {
        }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            // Alpha drops by one unit per second of game time, e.g. at 60 frames per second each
            // frame subtracts about 0.0167, so starting from 1.0 it goes below zero after about 60
            // frames.
            Alpha -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (Alpha < 0)
            {
                Alpha = 0;
                Visible = false;
            }
            else
            {
                // Total game time is scaled by 16, so at 2.5 seconds the effect receives 40.
                effect_ticks.SetValue((float)gameTime.TotalGameTime.TotalSeconds * 16);
                effect_alpha.SetValue(Alpha);

                Visible = true;
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Allows the game component to draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Draw(GameTime gameTime)
        {
            Matrix[] transforms = new Matrix[geosphere.Bones.Count];
            geosphere.CopyAbsoluteBoneTransformsTo(transforms);

            // Culling is turned off so the far side of the sphere shows through its blended near
            // side.
            GraphicsDevice.RenderState.AlphaBlendEnable = true;
            GraphicsDevice.RenderState.CullMode = CullMode.None;
            GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;

            // The world transform applies the mesh's bone transform, then the rail gun's
            // orientation to the planet, then a move to the planetoid's position.
            Matrix world = transforms[geosphere.Meshes[0].ParentBone.Index] * RGC.PlayerRailGun.OrientationToPlanet
                * Matrix.CreateTranslation(RGC.PlayerRailGun.AssociatedPlanetoid.Position);
            effect_world.SetValue(world);
            effect_wvp.SetValue(world * RGC.MatrixContainer.ViewProjectionMatrix);

            geosphere.Meshes[0].Draw();

            // Restores counter-clockwise culling for later draws; alpha blending and texture
            // wrapping stay as set above.
            GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

            base.Draw(gameTime);
        }
    }
}
