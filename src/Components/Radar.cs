using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Labs.Games.RGC.AI;
using Labs.Games.RGC.Entity;

namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// The radar and the HUD beside it. Each enabled entity in GameEntities is drawn at its place
    /// on the planet relative to the player's rail gun, turned so the gun's heading points up; the
    /// rim lies half way round the planet, and entities beyond it sit on the rim. The lives and smart
    /// bombs are written beside the radar, under the score that ScoreManager draws there.
    /// </summary>
    public class Radar : DrawableGameComponent
    {
        /* ------------------------------------------------- */
        #region Constants
        private const float RADIUS = 140f;
        /// <summary>
        /// The range at the rim in PositionXY X units, half way round the planet; a Y unit covers
        /// a quarter of an X unit's ground.
        /// </summary>
        private const float RANGE = 0.5f;
        private const float DOT_SIZE = 6f;
        private static readonly Vector2 CENTRE = new Vector2(RADIUS, 160f);
        private static readonly Vector2 HUD_TEXT = new Vector2(320f, 200f);
        private const float HUD_LINE = 30f;
        #endregion
        /* ------------------------------------------------- */
        #region Member Variables
        SpriteBatch spriteBatch;
        Texture2D background;
        Texture2D dot;
        Vector4 colour;
        #endregion
        /* ------------------------------------------------- */
        #region Properties
        public RailGunCharlie RGC { get; set; }

        /// <summary>
        /// Entities shown; their renderers remove and re-add them to keep one entry each.
        /// </summary>
        public List<GameEntity> GameEntities { get; private set; }

        /// <summary>
        /// Top left of the radar on the screen.
        /// </summary>
        public Vector2 Position { get; private set; }

        /// <summary>
        /// Colour of blips that must catch the eye, such as a lander carrying off a pod.
        /// </summary>
        public Color ColourHighLight { get; private set; }
        #endregion
        /* ------------------------------------------------- */
        #region Initialisation and Loading
        public Radar(RailGunCharlie game)
            : base(game)
        {
            RGC = game;
            GameEntities = new List<GameEntity>();
            ColourHighLight = Color.Yellow;
            // The score's colour, so the HUD reads as one panel.
            colour = new Vector4(0.7f, 1.0f, 0.0f, 0.8f);
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Inside the title-safe area: five percent in from the top left.
            Viewport viewport = GraphicsDevice.Viewport;
            Position = new Vector2(viewport.X + viewport.Width * 0.05f, viewport.Y + viewport.Height * 0.05f);
            base.LoadContent();
        }

        public void SetUpGameComponents()
        {
            background = Game.Content.Load<Texture2D>("Sprites/Radar/radar_background");
            dot = Game.Content.Load<Texture2D>("Sprites/white16x16");
        }
        #endregion
        /* ------------------------------------------------- */
        #region Draw
        public override void Draw(GameTime gameTime)
        {
            RailGun player = RGC.PlayerRailGun;
            Vector2 centre = Position + CENTRE;
            Color textColour = new Color(colour);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            spriteBatch.Draw(background, new Rectangle((int)Position.X, (int)(centre.Y - RADIUS), (int)(RADIUS * 2f), (int)(RADIUS * 2f)), Color.White);

            // The gun's forward and right in PositionXY, with Y scaled to X's ground.
            float heading = player.Orientation.Y;
            Vector2 forward = new Vector2(-(float)Math.Cos(heading), (float)Math.Sin(heading));
            Vector2 right = new Vector2(-(float)Math.Sin(heading), -(float)Math.Cos(heading));
            bool labels = RGC.Options.HudLabels.BoolValue;

            foreach (GameEntity ge in GameEntities)
            {
                if (!ge.Enabled || ge.RadarSpriteScale <= 0f)
                {
                    continue;
                }

                // X wraps round the planet: the shorter way.
                Vector2 offset = EnemyBehaviour.GetOffset(player.PositionXY, ge.PositionXY);
                offset.Y *= 0.25f;

                Vector2 blip = new Vector2(Vector2.Dot(offset, right), -Vector2.Dot(offset, forward)) * (RADIUS / RANGE);
                if (blip.Length() > RADIUS)
                {
                    blip *= RADIUS / blip.Length();
                }
                Vector2 place = centre + blip;

                float rotation = 0f;
                if (ge.RadarSpriteOrientates)
                {
                    rotation = heading - ge.Orientation.Y;
                }

                if (ge.RadarSprite != null)
                {
                    Vector2 origin = new Vector2(ge.RadarSprite.Width, ge.RadarSprite.Height) * 0.5f;
                    spriteBatch.Draw(ge.RadarSprite, place, null, ge.RadarColour, rotation, origin, ge.RadarSpriteScale, SpriteEffects.None, 0f);
                }
                else
                {
                    Vector2 origin = new Vector2(dot.Width, dot.Height) * 0.5f;
                    float scale = DOT_SIZE * ge.RadarSpriteScale / Math.Max(1, dot.Width);
                    spriteBatch.Draw(dot, place, null, ge.RadarColour, rotation, origin, scale, SpriteEffects.None, 0f);
                }

                if (labels && ge.CanUseName && ge.Name != null && ge.DistanceToPlayer < RGC.VisualDistance)
                {
                    spriteBatch.DrawString(RGC.ScoreFont, ge.Name, place + new Vector2(DOT_SIZE, -DOT_SIZE), ge.RadarColour, 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
                }
            }

            // The gun itself at the centre.
            spriteBatch.Draw(dot, centre, null, Color.White, 0f, new Vector2(dot.Width, dot.Height) * 0.5f, DOT_SIZE / Math.Max(1, dot.Width), SpriteEffects.None, 0f);

            // Centred under the score, as ScoreManager centres it.
            DrawHudLine("LIVES " + player.Lives, Position + HUD_TEXT, textColour);
            DrawHudLine("SMART BOMBS " + player.SmartBombs, Position + HUD_TEXT + new Vector2(0f, HUD_LINE), textColour);
            spriteBatch.End();

            base.Draw(gameTime);
        }

        private void DrawHudLine(string text, Vector2 place, Color colour)
        {
            Vector2 centre = RGC.ScoreFont.MeasureString(text) * 0.5f;
            spriteBatch.DrawString(RGC.ScoreFont, text, place, colour, 0f, centre, 0.6f, SpriteEffects.None, 1f);
        }
        #endregion
    }
}
