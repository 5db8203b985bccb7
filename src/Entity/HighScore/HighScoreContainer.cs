/*
 * Keeps a ten-entry high score table in the order defined by HighScore's sort comparison. The
 * constructor seeds four named entries and six zero placeholders, then sorts them. InsertHighScore
 * builds an entry from the game's current score, gamer tag, level and difficulty step, adds it,
 * sorts, and drops one entry.
 */
using System;
using System.Collections.Generic;

namespace Labs.Games.RGC.Entity.HighScore
{
    public class HighScoreContainer
    {
        private List<HighScore> highScores;

        public List<HighScore> HighScores
        {
            get { return highScores; }
            set { highScores = value; }
        }

        public HighScore LastInserted
        {
            get;
            set;
        }

        public RailGunCharlie RGC
        {
            get;
            set;
        }

        public HighScoreContainer(RailGunCharlie game)
        {
            RGC = game;
            HighScores = new List<HighScore>(10);

            // seed with some stuff
            HighScores.Add(new HighScore(500000, "Ace", 13, 0));
            HighScores.Add(new HighScore(250000, "Blaze", 11, 0));
            HighScores.Add(new HighScore(125000, "Comet", 7, 0));
            HighScores.Add(new HighScore(68030, "Dash", 5, 0));

            HighScores.Add(new HighScore(0, "-", 0, 0));
            HighScores.Add(new HighScore(0, "-", 0, 0));
            HighScores.Add(new HighScore(0, "-", 0, 0));
            HighScores.Add(new HighScore(0, "-", 0, 0));
            HighScores.Add(new HighScore(0, "-", 0, 0));
            HighScores.Add(new HighScore(0, "-", 0, 0));

            HighScores.Sort();


        }

        public void InsertHighScore()
        {
            LastInserted = new HighScore(RGC.ScoreManager.Score, RGC.GamerTag, RGC.LevelManager.Level, RGC.Options.DifficultyStep);
            HighScores.Add(LastInserted);
            HighScores.Sort();

            // After Add the list holds eleven entries, so removing index 10 drops whichever entry
            // sorts last. LastInserted still refers to the new entry even when that entry is the
            // one removed.
            HighScores.RemoveRange(10, 1);

        }

    }
}
