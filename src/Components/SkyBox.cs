/*
 * Builds and draws a procedural star backdrop. SetUpGameComponents loads the sphere, ring and
 * milky-way models and the sprite textures, and keeps the first BasicEffect of the sphere and of
 * the ring for later changes. GenerateSkyBox paints a 1024x512 image into a render target from a
 * seeded Random, in layers of stars, black blots and coloured gas, and sets that image as the
 * sphere's texture, so the same seed gives the same sky. Draw renders the sphere around the camera
 * with depth writes off, optionally adds a rotating milky-way model, and then turns depth writes
 * back on. The required order is LoadContent, which creates the sprite batch, then
 * SetUpGameComponents, then GenerateSkyBox, then Draw.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Labs.Games.RGC.Helper;

namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class SkyBox : Microsoft.Xna.Framework.DrawableGameComponent
    {
        /// <summary>
        /// When true, Draw also renders the slowly rotating milky-way model.
        /// </summary>
        public bool ShowMilkyWay { get; set; }

        public Texture2D BoxDiffuse { get; set; }
        public Texture2D RingDiffuse { get; set; }

        public Model BoxModel { get; set; }
        public Model RingModel { get; set; }
        public Model MilkyWayModel { get; set; }

        public Vector3 Orientation { get; set; }

        public float Alpha { get; set; }

        public RailGunCharlie RGC { get; set; }

        /// <summary>
        /// Records the last seed passed to GenerateSkyBox.
        /// </summary>
        public int Seed { get; set; }

        private Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch;
        private Microsoft.Xna.Framework.Graphics.BasicEffect boxEffect;
        private Microsoft.Xna.Framework.Graphics.BasicEffect ringEffect;
        private Microsoft.Xna.Framework.Graphics.Texture2D star3x3;
        private Microsoft.Xna.Framework.Graphics.Texture2D blankout64x64;
        private Microsoft.Xna.Framework.Graphics.Texture2D gas64x64;

        public SkyBox(RailGunCharlie game): base(game)
        {
            this.RGC = game;
            Alpha = 1f;
            // Seeded from the tick count, so Orientation differs from run to run, unlike the sky
            // image, which depends only on the seed.
            Random rnd = new Random(Environment.TickCount);
            // Each component lies in the range [0, 6).
            Orientation = new Vector3((float)rnd.NextDouble() * 6, (float)rnd.NextDouble() * 6, (float)rnd.NextDouble() * 6);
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
            BoxModel = this.Game.Content.Load<Model>("FBX/Skybox/SkySphere");
            RingModel = this.Game.Content.Load<Model>("FBX/Skybox/SkyRing");
            MilkyWayModel = this.Game.Content.Load<Model>("FBX/Skybox/MilkyWay");

            star3x3 = this.Game.Content.Load<Texture2D>(@"Sprites\Skybox\star3x3");
            blankout64x64 = this.Game.Content.Load<Texture2D>(@"Sprites\Skybox\blankout64x64");
            gas64x64 = this.Game.Content.Load<Texture2D>(@"Sprites\Skybox\gas64x64");

            ModelAdjuster.SetModelMeshAlpha(RingModel, "Cylinder01", 0.9999f); // To get it drawn after the box
            ModelAdjuster.SetModelMeshEmissive(RingModel, "Cylinder01", Vector3.One);

            ModelAdjuster.SetModelMeshAlpha(MilkyWayModel, "Sphere01", 0.9999f); // To get it drawn after the box
            // The milky way gets half the emissive value that the ring is given.
            ModelAdjuster.SetModelMeshEmissive(MilkyWayModel, "Sphere01", Vector3.One * 0.5f);

            // Only the first effect of the first mesh is kept, and it is cast to BasicEffect.
            // GenerateSkyBox writes its texture into boxEffect, so this method must run before
            // GenerateSkyBox.
            boxEffect = (BasicEffect)BoxModel.Meshes[0].Effects[0];
            ringEffect = (BasicEffect)RingModel.Meshes[0].Effects[0];

            boxEffect.VertexColorEnabled = true;
            boxEffect.EmissiveColor = Vector3.One;

            ringEffect.EmissiveColor = Vector3.One;
        }

        /// <summary>
        /// Create a random skybox with fog and distant stars
        /// </summary>
        public void GenerateSkyBox(int seed)
        {
            this.Seed = seed;
            Random rnd = new Random(seed);
            // The image is 1024 pixels wide and 512 high, a 2:1 ratio.
            RenderTarget2D newImage = Render.CreateRenderTarget(this.GraphicsDevice, 1, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Color, 1024, 512);
            // Redirects drawing into the new target instead of the back buffer until the target is
            // unset after the batch ends.
            this.GraphicsDevice.SetRenderTarget(0, newImage);
            // Deferred mode submits sprites in call order, so later layers paint over earlier
            // ones. SaveState restores the device state when the batch ends.
            spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.SaveState);
            // Clearing after Begin still comes before any sprite reaches the device, because a
            // deferred batch only submits at End.
            this.GraphicsDevice.Clear(Microsoft.Xna.Framework.Graphics.Color.Black);

            // Three star passes are followed by black blots that dim them, then nebulae, then more
            // blots that cut into the nebulae, and finally a star pass on top. Reordering or
            // adding calls changes both the look and the random sequence, so an existing seed
            // would then give a different sky.
            this.RenderDistantStars(rnd, newImage);
            this.RenderDistantStars(rnd, newImage);
            this.RenderDistantStars(rnd, newImage);
            this.RenderDarkAreas(rnd, newImage);
            this.RenderGasNebulae(rnd, newImage);
            this.RenderDarkAreas(rnd, newImage);
            this.RenderDistantStars(rnd, newImage);

            spriteBatch.End();
            this.GraphicsDevice.SetRenderTarget(0, null);

            // The texture is read only after the target was unset on the line above, so it holds
            // the finished drawing.
            boxEffect.Texture = newImage.GetTexture();
            boxEffect.TextureEnabled = true;
        }

        private void RenderGasNebulae(Random rnd, RenderTarget2D newImage)
        {
            int gasCount = 5 + rnd.Next(3);
            for (int i = 0; i < gasCount; i++)
            {
                float alpha = 0.5f + (float)rnd.NextDouble() * 0.5f;
                // Each cloud has 48 to 97 particles.
                int particles = rnd.Next(50) + 48;
                float x = rnd.Next(newImage.Width);
                float y = rnd.Next(newImage.Height);
                // The starting drift per step lies in (-10, 10) on each axis. On about one step in
                // four, the drift is nudged again, so each cloud follows a wandering random walk.
                float dx = (float)(rnd.NextDouble() - rnd.NextDouble()) * 10;
                float dy = (float)(rnd.NextDouble() - rnd.NextDouble()) * 10;

                for (int j = 0; j < particles; j++)
                {
                    if (rnd.Next(4) == 2)
                    {
                        dx += (float)(rnd.NextDouble() - rnd.NextDouble()) * 10;
                        dy += (float)(rnd.NextDouble() - rnd.NextDouble()) * 10;
                    }
                    x += dx;
                    y += dy;

                    // Clamping keeps particles 128 pixels from every edge, so x stays in [128,
                    // 896] and y in [128, 384] on the 1024x512 image. A cloud that hits the margin
                    // piles up along it.
                    if (x < 128) x = 128;
                    if (x > newImage.Width-128) x = newImage.Width-128;
                    if (y < 128) y = 128;
                    if (y > newImage.Height-128) y = newImage.Height-128;

                    // Red is fixed at 0.1 and blue at 0.5, while green and opacity follow alpha.
                    // The origin (32, 32) centres the 64x64 sprite, rotation is in [0, 6) and
                    // scale is in [0.1, 2.1). With alpha starting at 0.8, it has dropped to 0.5
                    // after 30 particles, so the cloud fades along its trail.
                    spriteBatch.Draw(gas64x64, new Vector2(x, y), null, new Color(0.1f, alpha, 0.5f, alpha*0.5f), (float)rnd.NextDouble() * 6, new Vector2(32, 32), 0.1f + (float)rnd.NextDouble() * 2, 0, 0);

                    alpha -= 0.01f;
                }
            }


            gasCount = 4 + rnd.Next(3);
            for (int i = 0; i < gasCount; i++)
            {
                float alpha = 0.5f + (float)rnd.NextDouble() * 0.5f;
                int particles = rnd.Next(50) + 48;
                float x = rnd.Next(newImage.Width);
                float y = rnd.Next(newImage.Height);
                float dx = (float)(rnd.NextDouble() - rnd.NextDouble()) * 10;
                float dy = (float)(rnd.NextDouble() - rnd.NextDouble()) * 10;

                for (int j = 0; j < particles; j++)
                {
                    if (rnd.Next(4) == 2)
                    {
                        dx += (float)(rnd.NextDouble() - rnd.NextDouble()) * 10;
                        dy += (float)(rnd.NextDouble() - rnd.NextDouble()) * 10;
                    }
                    x += dx;
                    y += dy;

                    if (x < 128) x = 128;
                    if (x > newImage.Width-128) x = newImage.Width-128;
                    if (y < 128) y = 128;
                    if (y > newImage.Height-128) y = newImage.Height-128;

                    // Red is fixed at 1, with green at alpha and blue at half of alpha, giving
                    // warmer tones that fade the same way.
                    spriteBatch.Draw(gas64x64, new Vector2(x, y), null, new Color(1f, alpha, alpha/2f, alpha*0.5f), (float)rnd.NextDouble() * 6, new Vector2(32, 32), 0.1f + (float)rnd.NextDouble() * 2, 0, 0);

                    alpha -= 0.01f;
                }
            }
        }

        private void RenderDarkAreas(Random rnd, RenderTarget2D newImage)
        {
            // Draws 128 to 383 black blots per call.
            int darkAreas = 128 + rnd.Next(256);

            for (int i = 0; i < darkAreas; i++)
            {
                float x = rnd.Next(newImage.Width);
                float y = rnd.Next(newImage.Height);
                // Next(4) gives 0 to 3, so the scale is exactly 1 when it is 0 and otherwise lies
                // in [1, 4). The origin (1, 1) places each blot near its top-left corner.
                spriteBatch.Draw(blankout64x64, new Vector2(x, y), null, Color.Black, (float)rnd.NextDouble(), new Vector2(1, 1), 1f + (float)rnd.NextDouble()*rnd.Next(4), 0, 0);
            }
        }

        private void RenderDistantStars(Random rnd, RenderTarget2D newImage)
        {
            float x, y, alpha;
            // The counter stops at 254 because a byte counter tested with <= 255 would wrap to 0
            // and never end. The loop draws 254 grey levels with 32 stars each, 8128 stars in all,
            // at scales in [0, 0.9).
            for (byte b = 1; b <= 254; b++)
            {
                Color color = new Color(b,b,b);

                for (int i = 0; i < 32; i++)
                {
                    x = rnd.Next(newImage.Width);
                    y = rnd.Next(newImage.Height);

                    // Star
                    spriteBatch.Draw(star3x3, new Vector2(x, y), null, color, (float)rnd.NextDouble(), new Vector2(1, 1), (float)rnd.NextDouble() * 0.9f, 0, 0);
                }
            }

            // About 100 orange levels (red alpha, green alpha/2) with 8 stars each.
            for (alpha = 0; alpha < 1; alpha += 0.01f)
            {
                Color color = new Color(alpha, alpha/2, 0);

                for (int i = 0; i < 8; i++)
                {
                    x = rnd.Next(newImage.Width);
                    y = rnd.Next(newImage.Height);
                    // Star
                    spriteBatch.Draw(star3x3, new Vector2(x, y), null, color, (float)rnd.NextDouble(), new Vector2(1, 1), (float)rnd.NextDouble(), 0, 0);
                }
            }

            // About 100 bluish levels with 3 stars each. With this and the passes above, each call
            // draws roughly 9,200 stars.
            for (alpha = 0; alpha < 1; alpha += 0.01f)
            {
                Color color = new Color(alpha / 4, alpha / 1.5f, alpha);

                for (int i = 0; i < 3; i++)
                {
                    x = rnd.Next(newImage.Width);
                    y = rnd.Next(newImage.Height);
                    // Star
                    spriteBatch.Draw(star3x3, new Vector2(x, y), null, color, (float)rnd.NextDouble(), new Vector2(1, 1), (float)rnd.NextDouble(), 0, 0);
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // With depth writes off, the sphere never hides anything drawn later. At scale 300 it
            // is centred on the camera zoom position, so it follows the camera.
            this.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
            Render.DrawModel(this.RGC, BoxModel, Matrix.CreateScale(300), this.RGC.CameraProcessor.CameraZoomPosition);

            if (ShowMilkyWay)
            {
                // Culling is off so both faces of the milky-way model are drawn. Afterwards it is
                // set to counter-clockwise culling, not to whatever mode was active before.
                this.GraphicsDevice.RenderState.CullMode = CullMode.None;
                // The model spins at -4 radians per game minute about Y, so after one minute it
                // has turned -4 radians. It is tilted -0.5 radians about X, scaled by 25000, and
                // placed at the fixed position (0, 2000, 0).
                Render.DrawModel(this.RGC, MilkyWayModel, Matrix.CreateRotationY(-(float)gameTime.TotalGameTime.TotalMinutes * 4) * Matrix.CreateRotationX(-0.5f) * Matrix.CreateScale(25000, 25000, 25000), new Vector3(0, 2000, 0));
                this.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            }
            // Depth writes are restored whether or not the milky way was drawn, so later
            // components can rely on them.
            this.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            base.Draw(gameTime);
        }
    }
}
