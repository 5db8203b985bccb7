using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Labs.Games.RGC.Entity;
using Labs.Games.RGC.Entity.Monsters;

namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// Starts each level from its LevelData, keeps its landers and bombers topped up to their
    /// minimum counts, and ends it once its core aliens and winkles are all dead.
    /// </summary>
    public class LevelManager : DrawableGameComponent
    {
        /* ------------------------------------------------- */
        #region Member Variables
        private static double BANNER_SECONDS = 4.0;
        private static int POD_SAVED_SCORE = 1000;

        private SpriteBatch spriteBatch;
        private double bannerTime;
        private int landersSpawned;
        private int bombersSpawned;
        private bool levelEnding;
        #endregion
        /* ------------------------------------------------- */
        #region Properties
        public RailGunCharlie RGC { get; set; }
        public int Level { get; set; }
        public float LevelDifficulty { get; set; }
        public LevelData LevelData { get; set; }
        public int PodsSaved { get; set; }
        #endregion
        /* ------------------------------------------------- */
        #region Initialisation
        public LevelManager(RailGunCharlie game)
            : base(game)
        {
            RGC = game;
            Level = 1;
            LevelDifficulty = 0.6f;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            base.LoadContent();
        }
        #endregion
        /* ------------------------------------------------- */
        #region Levels
        /// <summary>
        /// The level table: each level adds to the alien counts, gets its own seed and layout,
        /// and from level 2 on brings mother ships and warp gates.
        /// </summary>
        public static LevelData GetLevelData(int level)
        {
            LevelData data = new LevelData();
            data.Number = level;
            data.Name = "Level " + level;
            data.Seed = 7919 * level + 1013;
            data.Pods = Math.Min(4 + level, 16);
            data.Landers = 2 + level;
            data.MinLanderCount = Math.Min(1 + level / 2, data.Landers);
            data.Bombers = level - 1;
            data.MinBomberCount = Math.Min(1, data.Bombers);
            data.Beetles = (level + 1) / 2;
            data.MotherShips = level > 1 ? 1 : 0;
            data.HasRocks = true;
            data.HasRockPillars = true;
            data.Description = (data.Landers + data.Bombers + data.Beetles) + " aliens, " + data.Pods + " pods";
            return data;
        }

        /// <summary>
        /// 0.3 at the easiest Difficulty option and 0.9 at the hardest on level 1, rising by 0.1 a
        /// level to at most 1.5.
        /// </summary>
        public static float GetLevelDifficulty(float difficultyOption, int level)
        {
            return Math.Min(1.5f, 0.3f + difficultyOption * 0.6f + (level - 1) * 0.1f);
        }

        /// <summary>
        /// Resets every renderer for the level, pillars before the rocks, swarmers and winkles
        /// that are placed beside them.
        /// </summary>
        public void StartLevel(int level)
        {
            Level = level;
            LevelData = GetLevelData(level);
            LevelDifficulty = GetLevelDifficulty(RGC.Options.Difficulty.ScalarValue, level);
            levelEnding = false;
            bannerTime = BANNER_SECONDS;

            RGC.Planet.Reset(LevelData.Seed, level > 1);
            RGC.SkyBox.GenerateSkyBox(LevelData.Seed);
            RGC.ShadowRenderer.Reset();
            RGC.NoxinGunRenderer.Reset();

            if (LevelData.HasRockPillars)
                RGC.RockPillarRenderer.ResetRocks(LevelData.Seed);
            else
                RGC.RockPillarRenderer.Reset();
            if (LevelData.HasRocks)
                RGC.RockRenderer.ResetRocks(LevelData.Seed);
            else
                RGC.RockRenderer.Reset();

            RGC.PodRenderer.ResetPods(LevelData.Pods);

            RGC.LanderRenderer.ResetLanders();
            landersSpawned = 0;
            RGC.MotherShipRenderer.Reset();
            for (int i = 0; i < LevelData.MotherShips; i++)
            {
                RGC.MotherShipRenderer.SpawnMotherShip(RandomPositionXY());
            }
            RGC.BomberRenderer.ResetBombers();
            bombersSpawned = 0;
            SpawnMissingAliens();

            if (LevelData.Beetles > 0)
                RGC.BeetleRenderer.ResetBeetles(LevelData.Beetles);
            else
                RGC.BeetleRenderer.Reset();

            RGC.GyroRenderer.ResetGyros();
            for (int i = 0; i < 1 + level / 2; i++)
            {
                RGC.GyroRenderer.SpawnGyro();
            }
            RGC.NoxinSwarmerRenderer.ResetSwarmers(LevelData.Seed);
            RGC.WinkleRenderer.ResetWinkles(LevelData.Seed);
        }

        /// <summary>
        /// Keeps MinLanderCount landers and MinBomberCount bombers on the planet until the
        /// level's totals have been spawned.
        /// </summary>
        private void SpawnMissingAliens()
        {
            int landers = 0;
            foreach (Lander lander in RGC.LanderRenderer.Landers)
            {
                if (lander.Enabled) landers++;
            }
            while (landers < LevelData.MinLanderCount && landersSpawned < LevelData.Landers && RGC.LanderRenderer.SpawnLander(RandomPositionXY()))
            {
                landers++;
                landersSpawned++;
            }

            int bombers = 0;
            foreach (Bomber bomber in RGC.BomberRenderer.Bombers)
            {
                if (bomber.Enabled) bombers++;
            }
            while (bombers < LevelData.MinBomberCount && bombersSpawned < LevelData.Bombers && RGC.BomberRenderer.SpawnBomber(RandomPositionXY()) != null)
            {
                bombers++;
                bombersSpawned++;
            }
        }

        private Vector2 RandomPositionXY()
        {
            return new Vector2((float)RGC.Rnd.NextDouble(), (float)RGC.Rnd.NextDouble());
        }

        /// <summary>
        /// Aliens of the kinds LevelData.GetCoreAlienCount counts, still to spawn or alive, plus
        /// the living winkles.
        /// </summary>
        public int GetAliensLeft()
        {
            int left = (LevelData.Landers - landersSpawned) + (LevelData.Bombers - bombersSpawned);
            foreach (Lander lander in RGC.LanderRenderer.Landers)
                if (lander.Enabled) left++;
            foreach (Bomber bomber in RGC.BomberRenderer.Bombers)
                if (bomber.Enabled) left++;
            foreach (Beetle beetle in RGC.BeetleRenderer.Beetles)
                if (beetle.Enabled) left++;
            foreach (Winkle winkle in RGC.WinkleRenderer.Winkles)
                if (winkle.Enabled) left++;
            return left;
        }

        /// <summary>
        /// A cloud at a newly placed enemy, tied to it.
        /// </summary>
        public void SpawnMaterialisationCloud(Vector2 positionXY, float altitude, GameEntity ge)
        {
            RGC.ExplosionRenderer.SpawnCloudExplosionbyIndexScalePositionXYandAltitude(RGC.Planet.SkyColourVivid, 1.0, 200f, 9, 5f, positionXY, altitude, ge);
        }

        /// <summary>
        /// Every pod lost, none saved: the planet turns mutant, its rocks float and its landers
        /// turn on the player.
        /// </summary>
        private void CheckMutation()
        {
            if (RGC.Planet.RenderMode == Planetoid.RenderModes.mutant || RGC.Planet.WarpGatePods.Count > 0)
                return;
            foreach (Pod pod in RGC.PodRenderer.Pods)
            {
                if (pod.Enabled) return;
            }
            RGC.Planet.RenderMode = Planetoid.RenderModes.mutant;
            if (LevelData.HasRocks)
                RGC.RockRenderer.ResetRocks(LevelData.Seed);
            foreach (Lander lander in RGC.LanderRenderer.Landers)
            {
                if (lander.Enabled)
                {
                    lander.FlightMode = Lander.FlightModes.MutantAttack;
                    lander.Type = Lander.Types.Mutant;
                    lander.Target = RGC.PlayerRailGun.RailGunGameEntity;
                    lander.Name = "Mutant Snatcher";
                }
            }
        }
        #endregion
        /* ------------------------------------------------- */
        #region Game Loop
        public override void Update(GameTime gameTime)
        {
            bannerTime -= gameTime.ElapsedGameTime.TotalSeconds;
            // Once the last life is lost the game is over: the level does not end after it.
            if (!levelEnding && LevelData != null && RGC.PlayerRailGun.Lives > 0)
            {
                SpawnMissingAliens();
                CheckMutation();
                if (GetAliensLeft() == 0)
                {
                    // Pods delivered through the warp gates are counted once, at the level's end.
                    levelEnding = true;
                    PodsSaved += RGC.Planet.WarpGatePods.Count;
                    RGC.ScoreManager.AddDifficultyAdjustedScore(POD_SAVED_SCORE * RGC.Planet.WarpGatePods.Count);
                    RGC.ChangeGameState(RailGunCharlie.GameStates.LevelComplete);
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// The level number and the planet's name, for the first seconds of a level.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (bannerTime > 0 && LevelData != null)
            {
                Vector2 centre = new Vector2(GraphicsDevice.Viewport.Width / 2, GraphicsDevice.Viewport.Height / 3);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
                DrawCentred(LevelData.Name.ToUpper(), centre);
                DrawCentred(RGC.Planet.Name, centre + new Vector2(0, 40));
                spriteBatch.End();
            }
            base.Draw(gameTime);
        }

        private void DrawCentred(string text, Vector2 position)
        {
            spriteBatch.DrawString(RGC.ScoreFont, text, position, Color.White, 0, RGC.ScoreFont.MeasureString(text) * 0.5f, 1f, SpriteEffects.None, 0);
        }
        #endregion
    }
}
