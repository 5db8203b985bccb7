/*
 * Holds one high-score entry (score, gamer tag, level, difficulty) and orders entries so that
 * higher difficulty-weighted scores sort first.
 */
using System;

namespace Labs.Games.RGC.Entity.HighScore
{
    public class HighScore : IComparable<HighScore>
    {
        private int score;
        private string gamertag;
        private int level;
        private int difficulty;

        public int Score
        {
            get { return score; }
            set { score = value; }
        }

        public string GamerTag
        {
            get { return gamertag; }
            set { gamertag = value; }
        }

        public int Level
        {
            get { return level; }
            set { level = value; }
        }

        public int Difficulty
        {
            get { return difficulty; }
            set { difficulty = value; }
        }

        public HighScore()
        {
        }

        public HighScore(int score, string gamertag, int level, int difficulty)
        {
            this.score = score;
            this.gamertag = gamertag;
            this.level = level;
            this.difficulty = difficulty;
        }

        /// <summary>
        /// Leaves difficulty at 0, which gives a weight of 1 in CompareTo.
        /// </summary>
        public HighScore(int score, string gamertag, int level)
        {
            this.score = score;
            this.gamertag = gamertag;
            this.level = level;
            this.difficulty = 0;
        }

        public int CompareTo(HighScore other)
        {
            // Returns the other entry's weighted score minus this one's, so sorting puts larger
            // weighted scores first; for example 100 at difficulty 1 weighs 200 and 150 at
            // difficulty 0 weighs 150, giving -50, so the first entry sorts ahead.
            return -Score * (1 + Difficulty) - -other.Score * (1 + other.Difficulty);
        }
    }
}
