/*
 * Holds the settings for one level: its identity, its alien counts and whether it has scenery.
 */
namespace Labs.Games.RGC.Entity
{
    public class LevelData
    {
        public string Name { get; set; }
        public int Number { get; set; }
        public string Description { get; set; }
        public int Pods { get; set; }
        public int Seed { get; set; }

        public int Beetles { get; set; }
        public int Landers { get; set; }
        public int MinLanderCount { get; set; }
        public int MinBomberCount { get; set; }
        public int Bombers { get; set; }
        public int MotherShips { get; set; }

        public bool HasRocks { get; set; }
        public bool HasRockPillars { get; set; }

        public LevelData()
        {
        }

        /// <summary>
        /// Counts only beetles, landers and bombers, so mother ships are excluded; for example 3 +
        /// 2 + 1 gives 6.
        /// </summary>
        public int GetCoreAlienCount()
        {
            return Beetles + Landers + Bombers;
        }
    }
}
