using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// This is a game component that implements IDrawable.
    /// </summary>
    public class ScoreManager : DrawableGameComponent
    {
        /* ------------------------------------------------- */
        #region Member Variables
        private double nextDisplayUpdate = 0;
        SpriteBatch spriteBatch;
        public int Score;
        public int DisplayScore;
        public int NextScoreEvent;
        string displayScoreStr;
        Vector2 displayMeasure;
        Vector2 displayMeasureCentre;
        #endregion
        /* ------------------------------------------------- */
        #region Properties

        public RailGunCharlie RGC { get; set; }

        public Vector4 Colour { get; set; }
        public double TimeSinceLastScoreIncrease { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="game"></param>
        public ScoreManager(RailGunCharlie game)
            : base(game)
        {
            this.RGC = game;
        }


        #endregion

        #region Initialise and Load Content
        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            this.spriteBatch = new SpriteBatch(GraphicsDevice);

            Colour = new Vector4(0.7f, 1.0f, 0.0f, 0.8f);
            base.LoadContent();
        }
        /// <summary>
        /// The multiplier is at least 0.5 and rises to LevelDifficulty when that is higher. For
        /// example, 100 points at difficulty 0.8 adds 80, and at difficulty 0.3 adds 50.
        /// </summary>
        public void AddDifficultyAdjustedScore(int additionalScore)
        {
            /* Each level the player can look back on wrecked boulders
             * and gain some addition score.  This is limited to 50% of
             * the score.  Closer the end of the game the higher the bonus
             * The idea of this is players would not want to back track for
             * a few boulders and risk meeting a dreaded Noxin Cruiser
             */
            float backtrackBonus = .50f;
            if (RGC.LevelManager.LevelDifficulty > backtrackBonus)
            {
                backtrackBonus = RGC.LevelManager.LevelDifficulty;
            }

            // The cast truncates, so fractional points are lost.
            int increasedScore = (int)(additionalScore * backtrackBonus);

            Score += increasedScore;

        }

        public override void Update(GameTime gameTime)
        {
            TimeSinceLastScoreIncrease = TimeSinceLastScoreIncrease + gameTime.ElapsedGameTime.TotalSeconds;

            // The display ticks at most once every 0.1 s of game time, which rolls it up toward
            // Score.
            if (nextDisplayUpdate < gameTime.TotalGameTime.TotalSeconds)
            {
                if (DisplayScore < Score)
                {
                    TimeSinceLastScoreIncrease = 0;
                    // The count rises by 325 per tick and is clamped so it never overshoots Score.
                    // For example, 1000 reaches 1300 after a gap of 300 would be capped at the
                    // real score.
                    DisplayScore = DisplayScore + 325;
                    if (DisplayScore > Score) DisplayScore = Score;

                    // Only one milestone is awarded per tick, but the 325 step is smaller than the
                    // 10000 spacing, so none are skipped.
                    if (DisplayScore >= NextScoreEvent)
                    {
                        RGC.PlayerRailGun.Lives++;
                        RGC.PlayerRailGun.SmartBombs++;
                        RGC.SoundManager.PlayCue("extralife2");
                        NextScoreEvent = NextScoreEvent + 10000;
                    }

                    // The string and its centre are measured only when the score changes, which
                    // keeps Draw free of per-frame allocation.
                    displayScoreStr = DisplayScore.ToString();
                    displayMeasure = RGC.ScoreFont.MeasureString(displayScoreStr);
                    displayMeasureCentre = displayMeasure * 0.5f;

                }
                nextDisplayUpdate = (gameTime.TotalGameTime.TotalSeconds + 0.1);
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// draw the score
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // Nothing is drawn until the first points are earned. This also avoids using
            // displayScoreStr before Reset has set it.
            if (Score > 0)
            {

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                Vector2 scorePosition = new Vector2(RGC.Radar.Position.X + 320, RGC.Radar.Position.Y + 160);

                spriteBatch.DrawString(RGC.ScoreFont, displayScoreStr, scorePosition, new Color(Colour), 0, displayMeasureCentre, 0.8f, SpriteEffects.None, 1f);
                spriteBatch.End();
            }




            base.Draw(gameTime);
        }

        #endregion


        public void Reset()
        {
            Score = 0;
            DisplayScore = 0;
            displayScoreStr = "0";
            // The first extra life comes at 10000 points, and later ones every 10000 after that.
            NextScoreEvent = 10000;
        }



    }
}
