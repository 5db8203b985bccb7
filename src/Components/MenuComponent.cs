/*
 * Draws a text menu each frame and turns presses on player one's game pad into calls on the
 * selected item's handlers or on Back. Show swaps in a new title, item list, Back handler and
 * optional high-score table, and moves the selection to the first item. Update compares each
 * frame's pad with the one read on the frame before, so each action fires once per press. Draw
 * lays out the title, the table rows and the items from the top down, using one running y
 * coordinate.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Labs.Games.RGC.Entity.HighScore;

namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// A menu drawn as text: a title, optionally the high-score table, and a list of items. Up and
    /// down on the DPad or left stick move the selection, A chooses, left and right step the
    /// selected item, and B calls Back. Input is ignored while the screen fades to another state.
    /// </summary>
    public class MenuComponent : DrawableGameComponent
    {
        /* ------------------------------------------------- */
        #region Member Variables
        private static float STICK_THRESHOLD = 0.5f;
        /// <summary>
        /// Screen X positions in pixels. The table's columns are offsets from these, so the table
        /// lines up with the item and value columns.
        /// </summary>
        private static float ITEM_X = 440f;
        private static float VALUE_X = 840f;
        private static float MARKER_X = 400f;
        /// <summary>
        /// ITEM_SPACING is the step between menu items and also sets the gap under the title.
        /// ROW_SPACING is the step between table rows.
        /// </summary>
        private static float ITEM_SPACING = 40f;
        private static float ROW_SPACING = 32f;

        /// <summary>
        /// Created in LoadContent and shared by Draw and DrawRow.
        /// </summary>
        private SpriteBatch spriteBatch;
        /// <summary>
        /// The pad as read on the last Update or at Show. Each new read is compared with it, so a
        /// control counts only on the frame it goes from released to pressed.
        /// </summary>
        private GamePadState previousState;
        #endregion
        /* ------------------------------------------------- */
        #region Properties
        public RailGunCharlie RGC { get; set; }
        public string Title { get; set; }
        public List<MenuItem> Items { get; set; }
        /// <summary>
        /// Update wraps it within the item count, and Show sets it back to 0.
        /// </summary>
        public int SelectedIndex { get; set; }

        /// <summary>
        /// Called when B is pressed; null leaves B doing nothing.
        /// </summary>
        public OptionSelectionHandler Back { get; set; }

        /// <summary>
        /// When set, its rows are listed under the title, the last inserted score marked.
        /// </summary>
        public HighScoreContainer Table { get; set; }
        #endregion
        /* ------------------------------------------------- */
        #region Initialisation
        public MenuComponent(RailGunCharlie game)
            : base(game)
        {
            RGC = game;
            // Starts empty so Update and Draw can run before the first Show. Update returns early
            // on an empty list, and Draw's item loop runs zero times.
            Items = new List<MenuItem>();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            base.LoadContent();
        }

        /// <summary>
        /// Replaces what the menu shows, selecting its first item. A control already held as it
        /// opens is no new press.
        /// </summary>
        public void Show(string title, List<MenuItem> items, OptionSelectionHandler back, HighScoreContainer table)
        {
            Title = title;
            // The caller's list is kept by reference, so later changes the caller makes to it show
            // in the menu.
            Items = items;
            Back = back;
            Table = table;
            SelectedIndex = 0;
            // Taking the current pad as the previous state means a button already held when the
            // menu opens is not a new press. For example, the A that chose this menu must be
            // released and pressed again before it counts.
            previousState = GamePad.GetState(PlayerIndex.One);
        }
        #endregion
        /* ------------------------------------------------- */
        #region Update and Draw
        public override void Update(GameTime gameTime)
        {
            GamePadState state = GamePad.GetState(PlayerIndex.One);
            // previousState is updated before the early return below. Presses during a fade or
            // with no items are used up, so a button held through them does not fire once they
            // end.
            GamePadState previous = previousState;
            previousState = state;

            // Input is ignored while FadeUp is set or the list is empty. On an empty list the
            // modulo below would divide by zero.
            if (RGC.ScreenFader.FadeUp || Items.Count == 0)
            {
                base.Update(gameTime);
                return;
            }

            // Up wins if up and down are both new in the same frame. Adding Count - 1 instead of
            // subtracting 1 keeps the value from going negative. With 4 items, up from 0 gives (0
            // + 3) % 4 = 3, and down from 3 gives (3 + 1) % 4 = 0.
            if (IsNewPress(IsUp(state), IsUp(previous)))
                SelectedIndex = (SelectedIndex + Items.Count - 1) % Items.Count;
            else if (IsNewPress(IsDown(state), IsDown(previous)))
                SelectedIndex = (SelectedIndex + 1) % Items.Count;

            // Read after the move, so A, left and right act on the item the selection landed on in
            // this same frame.
            MenuItem item = Items[SelectedIndex];
            // At most one action fires per frame, in the order A, B, left, right. A null handler
            // is skipped by Call.
            if (IsNewPress(state.Buttons.A == ButtonState.Pressed, previous.Buttons.A == ButtonState.Pressed))
                Call(item.Selected);
            else if (IsNewPress(state.Buttons.B == ButtonState.Pressed, previous.Buttons.B == ButtonState.Pressed))
                Call(Back);
            else if (IsNewPress(IsLeft(state), IsLeft(previous)))
                Call(item.Decreased);
            else if (IsNewPress(IsRight(state), IsRight(previous)))
                Call(item.Increased);

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteFont font = RGC.ScoreFont;
            // Integer division of the viewport width. The title is centred on this X.
            float centreX = GraphicsDevice.Viewport.Width / 2;
            // Top of the next line to draw. Each section below moves it down.
            float y = 100f;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            if (Title != null)
            {
                // An origin at half the measured text size centres the title on (centreX, y).
                spriteBatch.DrawString(font, Title, new Vector2(centreX, y), Color.White, 0, font.MeasureString(Title) * 0.5f, 1f, SpriteEffects.None, 0);
            }
            // Added even when there is no title, so the items start at the same height either way.
            y += 2 * ITEM_SPACING;

            if (Table != null)
            {
                // A gray header row comes first, then one row per score, each ROW_SPACING lower.
                DrawRow("RANK", "NAME", "LEVEL", "SCORE", y, Color.Gray);
                for (int i = 0; i < Table.HighScores.Count; i++)
                {
                    y += ROW_SPACING;
                    HighScore score = Table.HighScores[i];
                    // The entry equal to Table.LastInserted gets a yellow NEW marker left of its
                    // rank and is drawn yellow.
                    bool inserted = score == Table.LastInserted;
                    if (inserted)
                    {
                        spriteBatch.DrawString(font, "NEW", new Vector2(MARKER_X - 120f, y), Color.Yellow);
                    }
                    // Rank is 1-based, so the first entry shows as 1.
                    DrawRow((i + 1).ToString(), score.GamerTag, score.Level.ToString(), score.Score.ToString(), y, inserted ? Color.Yellow : Color.White);
                }
                // A double gap separates the table from the items.
                y += 2 * ROW_SPACING;
            }

            for (int i = 0; i < Items.Count; i++)
            {
                MenuItem item = Items[i];
                // A non-adjustable item stays gray even when selected, and only the > marker shows
                // the selection. Otherwise the selected item is yellow and the rest are white.
                Color colour = !item.IsAdjustable ? Color.Gray : (i == SelectedIndex ? Color.Yellow : Color.White);
                if (i == SelectedIndex)
                {
                    spriteBatch.DrawString(font, ">", new Vector2(MARKER_X, y), colour);
                }
                spriteBatch.DrawString(font, item.Text, new Vector2(ITEM_X, y), colour);
                if (item.Value != null)
                {
                    spriteBatch.DrawString(font, item.Value, new Vector2(VALUE_X, y), colour);
                }
                y += ITEM_SPACING;
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// One table row: rank, gamertag, level, and the score right-aligned.
        /// </summary>
        private void DrawRow(string rank, string gamerTag, string level, string score, float y, Color colour)
        {
            SpriteFont font = RGC.ScoreFont;
            // Rank sits 40 px left of the marker column, and level sits 80 px left of the value
            // column.
            spriteBatch.DrawString(font, rank, new Vector2(MARKER_X - 40f, y), colour);
            spriteBatch.DrawString(font, gamerTag, new Vector2(ITEM_X, y), colour);
            spriteBatch.DrawString(font, level, new Vector2(VALUE_X - 80f, y), colour);
            // An origin at the score's full measured width makes VALUE_X + 120 its right edge, so
            // scores of any length line up on the right.
            spriteBatch.DrawString(font, score, new Vector2(VALUE_X + 120f, y), colour, 0, new Vector2(font.MeasureString(score).X, 0), 1f, SpriteEffects.None, 0);
        }
        #endregion
        /* ------------------------------------------------- */
        #region Input
        private static bool IsNewPress(bool now, bool before)
        {
            // True only on the frame a control goes from up to down. Holding it gives false from
            // the next frame on.
            return now && !before;
        }

        private static bool IsUp(GamePadState state)
        {
            // DPad and stick are combined with OR. If the DPad is already held, pushing the stick
            // is not a new up, and the reverse also holds.
            return state.DPad.Up == ButtonState.Pressed || state.ThumbSticks.Left.Y > STICK_THRESHOLD;
        }

        private static bool IsDown(GamePadState state)
        {
            return state.DPad.Down == ButtonState.Pressed || state.ThumbSticks.Left.Y < -STICK_THRESHOLD;
        }

        private static bool IsLeft(GamePadState state)
        {
            return state.DPad.Left == ButtonState.Pressed || state.ThumbSticks.Left.X < -STICK_THRESHOLD;
        }

        private static bool IsRight(GamePadState state)
        {
            return state.DPad.Right == ButtonState.Pressed || state.ThumbSticks.Left.X > STICK_THRESHOLD;
        }

        private static void Call(OptionSelectionHandler handler)
        {
            // A null handler makes the press do nothing.
            if (handler != null)
                handler();
        }
        #endregion
    }
}
