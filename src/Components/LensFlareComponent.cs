/*
 * Draws a sun glow and a row of lens-flare sprites at the screen point where the light direction
 * projects. Update copies the camera position and the view and projection matrices from the game
 * each frame, and Draw uses them. Draw projects the light, issues a hardware occlusion query on a
 * small invisible quad at that point, and fades the glow and flares by the fraction of the quad
 * that was visible. A query's result is read on a later frame, so the fade lags the scene by at
 * least one frame. LoadContent must run before Draw, since it creates the textures, effect and
 * query.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;


namespace Labs.Games.RGC.Components
{
    public class LensFlareComponent : DrawableGameComponent
    {
        /// <summary>
        /// Position multiplies the vector from the light's screen point to the screen centre;
        /// Texture is filled in LoadContent from TextureName.
        /// </summary>
        class Flare
        {
            public float Position;  // How far along the array from the screen pos. 0 = light pos. 1 = opposite corner
            public float Scale;     // How big the flare texture is. 10 = small 1 = big
            public Color Color;
            public String TextureName;
            public Texture2D Texture;


            public Flare(float position, float scale, Color color, String textureName)
            {
                this.Position = position;
                this.Scale = scale;
                this.Color = color;
                this.TextureName = textureName;
            }
        };

        /// <summary>
        /// Negative positions fall on the far side of the light from the screen centre, and
        /// positions above 1 pass beyond the centre.
        /// </summary>
        Flare[] flares = {
            // Streaks
            new Flare(-0.5f, 0.7f, new Color(50, 25, 50), "flare1"),
            new Flare( 0.3f, 0.4f, new Color(100, 255, 200), "flare1"),
            new Flare( 1.2f, 1.0f, new Color(100, 50, 50), "flare1"),
            new Flare( 1.5f, 1.5f, new Color(50, 100, 50), "flare1"),
            
            // Dots
            new Flare(-0.3f, 0.7f, new Color(200, 50, 50), "flare2"),
            new Flare( 0.6f, 0.9f, new Color(50, 100, 50), "flare2"),
            new Flare( 0.7f, 0.4f, new Color(50, 200, 200), "flare2"),
            
            // Hexagons?
            new Flare(-0.7f, 0.7f, new Color(50, 100, 25), "flare3"),
            new Flare( 0.0f, 0.6f, new Color(25, 25, 25), "flare3"),
            new Flare( 2.0f, 1.4f, new Color(25, 50, 100), "flare3"),
        };
        /// <summary>
        /// The glow is drawn glowSize × 2 × 0.4 = 320 pixels wide, whatever the width of its
        /// texture.
        /// </summary>
        const float glowSize = 400;     // World space
        /// <summary>
        /// The query quad is querySize pixels square, so a fully visible quad counts 100 × 100 =
        /// 10000 pixels, which gives alpha 1.
        /// </summary>
        const float querySize = 100;    // World space

        public RailGunCharlie RGC { get; set; }
        /// <summary>
        /// This starting direction is replaced in every Update by the camera position.
        /// </summary>
        public Vector3 LightDirection = Vector3.Normalize(new Vector3(0.1f, 0.1f, -1));

        Texture2D glowSprite;
        SpriteBatch spriteBatch;

        BasicEffect basicEffect;
        VertexDeclaration vertexDeclaration;
        VertexPositionColor[] queryVertices;

        OcclusionQuery occlusionQuery;
        bool occlusionQueryActive;
        /// <summary>
        /// occlusionAlpha starts at 0, so nothing is drawn until a query has completed with visible
        /// pixels.
        /// </summary>
        float occlusionAlpha;

        public Matrix View;
        public Matrix Projection;



        public LensFlareComponent(RailGunCharlie game)
            : base(game)
        { 
            this.RGC = game;
        }

        /// <summary>
        /// Each flare loads its own texture from Sprites/Skybox under its TextureName.
        /// </summary>
        protected override void LoadContent()
        {
            this.spriteBatch = new SpriteBatch(GraphicsDevice);
            this.glowSprite = Game.Content.Load<Texture2D>("Sprites/Skybox/glow");
    
            foreach (Flare flare in flares)
            {
                flare.Texture = Game.Content.Load<Texture2D>("Sprites/Skybox/" + flare.TextureName);
            }

            this.basicEffect = new BasicEffect(GraphicsDevice, null);
            this.basicEffect.View = Matrix.Identity;
            this.basicEffect.VertexColorEnabled = true;

            this.vertexDeclaration = new VertexDeclaration(GraphicsDevice, VertexPositionColor.VertexElements);
            this.queryVertices = new VertexPositionColor[4];
            // The quad is centred on the origin with z at -1, which puts it at the far plane of
            // the 0 to 1 orthographic projection set in UpdateOcclusion, so its pixels count only
            // where nothing nearer has been drawn.
            queryVertices[0].Position = new Vector3(-querySize / 2, -querySize / 2, -1);
            queryVertices[1].Position = new Vector3(+querySize / 2, -querySize / 2, -1);
            queryVertices[2].Position = new Vector3(+querySize / 2, +querySize / 2, -1);
            queryVertices[3].Position = new Vector3(-querySize / 2, +querySize / 2, -1);

            this.occlusionQuery = new OcclusionQuery(GraphicsDevice);
        }

        public override void Update(GameTime gameTime)
        {

            // The camera position is used as the light direction, so the light's screen point
            // moves with the camera.
            this.LightDirection = this.RGC.CameraProcessor.CameraPosition;
            this.View = this.RGC.MatrixContainer.ViewMatrix;
            this.Projection = this.RGC.MatrixContainer.ProjectionMatrix;
              
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            
            // Using the view without its translation projects the light as an infinitely distant
            // direction, so camera movement changes only its screen point through rotation.
            Matrix infiniteView = View;

            // Remove the world translation, to keep the glow in the same direction.
            infiniteView.Translation = Vector3.Zero;

            Viewport vp = GraphicsDevice.Viewport;
        
            // The projected Z is the depth-range value used by the visibility test below.
            Vector3 lightProj = vp.Project(-LightDirection, Projection, infiniteView, Matrix.Identity);

            // Hide the sun when it's behind the planet....
            if (lightProj.Z < 0 || lightProj.Z > 1)
            {
                // Returning here issues no query and changes no render state; occlusionAlpha keeps
                // its last value until the light comes back into range.
                return;
            }

            Vector2 lightPosition = new Vector2(lightProj.X, lightProj.Y);

            // The query has to run before the glow and flares are drawn, because it tests against
            // the depth buffer the scene has already filled.
            UpdateOcclusion(lightPosition);

            // No occlusion... No lens flare...
            if (occlusionAlpha > 0)
            {
                DrawGlow(lightPosition);
                DrawFlares(lightPosition);
            }

            RestoreRenderStates();
        }

        void UpdateOcclusion(Vector2 lightPosition)
        {
            // Without query support occlusionAlpha stays at 0, so the glow and flares are never
            // drawn.
            if (!occlusionQuery.IsSupported)
                return;

            // Read last frame's occlusion result.
            
            if (occlusionQueryActive)
            {
                // While the earlier query is still pending, no new query is issued and the
                // previous alpha is kept.
                if (!occlusionQuery.IsComplete)
                    return;

                // For example, 2500 visible pixels give 2500 / 10000 = 0.25, and the result is
                // clamped to 1.
                occlusionAlpha = Math.Min(occlusionQuery.PixelCount / (querySize * querySize), 1f);
            }

            // Setup the render state for drawing the query...
            RenderState rs = GraphicsDevice.RenderState;
            // The quad is depth-tested but writes neither depth nor colour, so it only counts
            // pixels and leaves the frame unchanged.
            rs.DepthBufferEnable = true;
            rs.DepthBufferWriteEnable = false;
            rs.AlphaTestEnable = false;
            rs.ColorWriteChannels = ColorWriteChannels.None;

            Viewport viewport = GraphicsDevice.Viewport;
            basicEffect.World = Matrix.CreateTranslation(lightPosition.X, lightPosition.Y, 0);
            // The projection maps one unit to one pixel with Y pointing down, and the world
            // translation centres the quad on the light's screen point.
            basicEffect.Projection = Matrix.CreateOrthographicOffCenter(0, viewport.Width, viewport.Height,0,0,1);
            basicEffect.Begin();
            basicEffect.CurrentTechnique.Passes[0].Begin();

            GraphicsDevice.VertexDeclaration = vertexDeclaration;

            // Issue the occlusion query.
            occlusionQuery.Begin();
            // A triangle fan over the four vertices draws the quad as 2 triangles.
            GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleFan, queryVertices, 0, 2);
            occlusionQuery.End();

            basicEffect.CurrentTechnique.Passes[0].End();
            basicEffect.End();
            rs.ColorWriteChannels = ColorWriteChannels.All;
            // Colour writes and depth writes are switched back on after the query.
            rs.DepthBufferWriteEnable = true;

            occlusionQueryActive = true;
        }

        void DrawGlow(Vector2 lightPosition)
        {

            // The glow is white, with its opacity set by the visible fraction.
            Vector4 color = new Vector4(1f, 1f, 1f, occlusionAlpha);
            Vector2 origin = new Vector2(glowSprite.Width, glowSprite.Height) / 2;
            float scale = glowSize * 2 / glowSprite.Width;

            scale *= 0.4f;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            spriteBatch.Draw(glowSprite, lightPosition, null, new Color(color), 0, origin, scale, SpriteEffects.None, 0);
            spriteBatch.End();
        }

        /// <summary>
        /// The flare positions come from the vector between the light and the screen centre, so the
        /// row of flares mirrors through the centre as the light moves.
        /// </summary>
        void DrawFlares(Vector2 lightPosition)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            Vector2 screenCenter = new Vector2(viewport.Width, viewport.Height) / 2;
            Vector2 flareVector = screenCenter - lightPosition;

            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            foreach (Flare flare in flares)
            {
                // On a 1280 × 720 screen with the light at (100, 100), the flare vector is (540,
                // 260); Position 2.0 lands at (1180, 620) and -0.5 lands at (-170, -30).
                Vector2 flarePos = lightPosition + flareVector * flare.Position;

                Vector4 color = flare.Color.ToVector4();
                // The flare colours are built with full alpha, so the final alpha equals
                // occlusionAlpha, and additive blending fades them along with the glow.
                color.W *= occlusionAlpha;

                Vector2 flareOrigin = new Vector2(flare.Texture.Width, flare.Texture.Height) / 2;
                // Every flare is rotated by 1 radian around its centre, and Scale is passed to the
                // sprite batch as a plain size multiplier.
                spriteBatch.Draw(flare.Texture, flarePos, null, new Color(color), 1, flareOrigin, flare.Scale, SpriteEffects.None, 0);
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Leaves depth testing on, alpha test and alpha blending off, and sampler 0 wrapping in U
        /// and V, whatever the sprite batches or the query changed.
        /// </summary>
        void RestoreRenderStates()
        {
            RenderState rs = GraphicsDevice.RenderState;
            rs.DepthBufferEnable = true;
            rs.AlphaTestEnable = false;
            rs.AlphaBlendEnable = false;

            SamplerState ss = GraphicsDevice.SamplerStates[0];
            ss.AddressU = TextureAddressMode.Wrap;
            ss.AddressV = TextureAddressMode.Wrap;
        }
    }

}
