/*
 * Draws a full-screen overlay by stretching a white texture over the viewport, tinted with Colour
 * at opacity Alpha. Update moves Alpha toward 1 while FadeUp is true and toward 0 otherwise,
 * covering the full range in FadeDuration seconds. Draw skips the overlay once Alpha reaches 0.
 * While FadeUp is true and Alpha sits at 1, each Update writes GameStateOnFade into the game's
 * GameState.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Labs.Games.RGC.Components
{
    public class ScreenFader : DrawableGameComponent
    {
        public RailGunCharlie RGC { get; set; }

        Texture2D white16x16;
        public Boolean FadeUp { get; set; }
        public float Alpha { get; set; }
        public Color Colour { get; set; }
        public double FadeDuration { get; set; }

        SpriteBatch spriteBatch;

        public Boolean IsFadedUp
        {
            get {
                if (this.Alpha == 1.0f)
                    return true;
                else
                    return false;
            }            
        }
        public Boolean IsFadedDown
        {
            get
            {
                if (this.Alpha == 0.0f)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// State written to RGC.GameState on every update after a fade-up has finished.
        /// </summary>
        public RailGunCharlie.GameStates GameStateOnFade { get; set; }

        /// <summary>
        /// Starts fully opaque black and fading down, so the screen fades in from black over one
        /// second.
        /// </summary>
        public ScreenFader(RailGunCharlie game)
            : base(game)
        {
            RGC = game;
            this.Alpha = 1.0f;
            this.Colour = Color.Black;
            this.FadeUp = false;
            this.FadeDuration = 1.0;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            white16x16 = Game.Content.Load<Texture2D>("Sprites/white16x16");

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (this.FadeUp && this.Alpha < 1.0f)
            {
                // Rate is elapsed seconds over FadeDuration: at 60 fps with FadeDuration 1.0,
                // Alpha rises about 0.0167 per frame and is full after about 60 frames. A
                // FadeDuration of 0 gives an infinite step, which the clamp below turns into an
                // instant fade.
                this.Alpha += (float)(gameTime.ElapsedGameTime.TotalSeconds / this.FadeDuration);

                // Clamping to exactly 1.0 lets the exact comparisons in IsFadedUp and the state
                // switch below match.
                if (this.Alpha >= 1.0f)
                    this.Alpha = 1.0f;
            }
            else if (!this.FadeUp && this.Alpha > 0.0f)
            {
                this.Alpha -= (float)(gameTime.ElapsedGameTime.TotalSeconds / this.FadeDuration);

                if (this.Alpha < 0.0f)
                    this.Alpha = 0.0f;
            }

            // Runs in the same update that completes the fade, and again on later updates while
            // FadeUp stays true.
            if (this.FadeUp && this.Alpha == 1.0f)
                this.RGC.GameState = GameStateOnFade;

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (this.Alpha > 0.0f)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

                Vector4 colour = this.Colour.ToVector4();
                // Replaces Colour's own alpha with the fade level.
                colour.W = this.Alpha;

                spriteBatch.Draw(
                    white16x16,
                    new Rectangle(
                            0, 0,
                            GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height
                        ), new Color(colour)
                    );

                spriteBatch.End();
            }

            base.Draw(gameTime);
        }


    }
}
