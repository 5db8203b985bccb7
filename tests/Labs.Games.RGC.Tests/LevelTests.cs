/*
 * Plays whole games through GameRunner and checks level rules: pods falling out of the Merciless,
 * a level ending once its aliens are gone, a last life ending the game, planet names, the planet
 * turning mutant when its pods are lost, level counts reaching the renderers, and the difficulty
 * formula. Each game test passes GameRunner a setup callback that adds a FrameAction, so its
 * lambda runs inside the game once a frame from a set frame on. There it can read or change the
 * game's state. Captured locals carry what it saw out to the asserts, which run after Run returns,
 * together with the printed output.
 */
using Labs.Games.RGC.Components;
using Labs.Games.RGC.Entity;
using Labs.Games.RGC.Entity.Monsters;
using Xunit;

namespace Labs.Games.RGC.Tests
{
    public class LevelTests
    {
        /// <summary>
        /// Kills every lander, bomber and beetle, and every winkle but the number kept.
        /// </summary>
        static void KillAliens(RailGunCharlie game, int winklesKept)
        {
            foreach (Lander lander in game.LanderRenderer.Landers)
            {
                lander.Life = 0;
                lander.Enabled = false;
            }
            foreach (Bomber bomber in game.BomberRenderer.Bombers)
            {
                bomber.Life = 0;
                bomber.Enabled = false;
            }
            foreach (Beetle beetle in game.BeetleRenderer.Beetles)
                beetle.Enabled = false;
            foreach (GameEntity winkle in game.WinkleRenderer.Winkles)
            {
                // Only enabled winkles count down, and the comparison sees winklesKept before the
                // decrement. With 1 kept, the first enabled winkle tests 1 <= 0, which is false,
                // and stays; the next tests 0 <= 0 and is disabled, as is every later one. With 0,
                // every enabled winkle is disabled.
                if (winkle.Enabled && winklesKept-- <= 0)
                    winkle.Enabled = false;
            }
        }

        [Fact]
        public void PodsFallFromTheMercilessBounceAndDrift()
        {
            // Starts at MaxValue so the first altitude seen after release replaces it.
            float lowest = float.MaxValue;
            // Stays null until a frame finds the pod outside the transport; the ?? below keeps
            // only that first value.
            float? speedAtRelease = null;
            bool bounced = false;
            RailGunCharlie game;
            GameRunner.Run("1 A\n900\n", GameRunner.NewSaveRoot(), g => g.Components.Add(new FrameAction(g, 2, r =>
            {
                // The shield keeps enemy fire from ending the game before the pods land.
                r.CharlieShield.Alpha = 1f;
                Pod pod = r.PodRenderer.Pods[0];
                if (!pod.InsideTransport)
                {
                    speedAtRelease = speedAtRelease ?? pod.AltitudeAccel;
                    lowest = System.Math.Min(lowest, pod.Altitude);
                    // A positive AltitudeAccel below altitude 1000 is counted as the bounce; once
                    // set, the flag stays set.
                    bounced |= pod.Altitude < 1000f && pod.AltitudeAccel > 0f;
                }
            })), out game);

            Pod first = game.PodRenderer.Pods[0];
            Assert.False(first.InsideTransport);
            // Gravity starts at the release, not while the pod rides inside the Merciless.
            Assert.True(speedAtRelease > -1f, "speed at release " + speedAtRelease);
            Assert.True(lowest < 500f);
            Assert.True(bounced);
            // The pod's XY differs from the Merciless's, so it did not stay directly below the
            // ship.
            Assert.NotEqual(game.PodRenderer.Merciless.PositionXY, first.PositionXY);
        }

        [Fact]
        public void KillingEveryAlienStartsTheNextLevelHarderWithAnotherLayout()
        {
            RailGunCharlie game;
            float firstDifficulty = 0;
            string firstPlanet = null;
            string output = GameRunner.Run("1 A\n200\nshot\n", GameRunner.NewSaveRoot(), g => g.Components.Add(new FrameAction(g, 10, r =>
            {
                // Only the first call, at frame 10, records level 1's difficulty and planet name.
                if (firstPlanet == null)
                {
                    firstDifficulty = r.LevelManager.LevelDifficulty;
                    firstPlanet = r.Planet.Name;
                }
                // Aliens are killed only while the level is 1, so level 2's aliens survive to the
                // end of the run.
                if (r.LevelManager.Level == 1)
                    KillAliens(r, 0);
            })), out game);

            Assert.Equal(2, game.LevelManager.Level);
            Assert.True(game.LevelManager.LevelDifficulty > firstDifficulty);
            Assert.NotEqual(firstPlanet, game.Planet.Name);
            Assert.Contains("LEVEL 2", output);
            Assert.Equal(RailGunCharlie.GameStates.Playing, game.GameState);
        }

        [Fact]
        public void ALastLifeLostAsTheLastAlienDiesEndsTheGameWithOneRow()
        {
            RailGunCharlie game;
            GameRunner.Run("1 A\n200\n", GameRunner.NewSaveRoot(), g => g.Components.Add(new FrameAction(g, 10, r =>
            {
                // Once the level changes or the lives reach 0, the lambda returns, so the forced
                // hit happens a single time.
                if (r.LevelManager.Level > 1 || r.PlayerRailGun.Lives == 0)
                    return;
                r.CharlieShield.Alpha = 1f;
                KillAliens(r, 0);
                // In the same frame the last alien goes, the score is set, the gun is left with
                // one life and the shield is dropped, so HitSomething takes that last life.
                if (r.LevelManager.GetAliensLeft() == 0)
                {
                    r.ScoreManager.Score = 50000;
                    r.PlayerRailGun.Lives = 1;
                    r.CharlieShield.Alpha = 0f;
                    r.PlayerRailGun.HitSomething();
                }
            })), out game);

            Assert.Equal(RailGunCharlie.GameStates.GameOver, game.GameState);
            Assert.Equal(1, game.LevelManager.Level);
            // Exactly one high score row carries 50000, the score set just before the hit.
            Assert.Single(game.HighScores.HighScores, s => s.Score == 50000);
        }

        [Fact]
        public void PlanetNamesDropTheBodysRepeatedLetters()
        {
            // Level 6's planet is "goooigoa" before its repeated letters go.
            RailGunCharlie game;
            string output = GameRunner.Run("1 A\n10\nshot\n", GameRunner.NewSaveRoot(), g => g.Components.Add(new FrameAction(g, 5, r =>
            {
                // Runs from frame 5 while the game is still on level 1; after StartLevel(6) the
                // level is no longer 1, so it starts once.
                if (r.LevelManager.Level == 1)
                    r.LevelManager.StartLevel(6);
            })), out game);

            // The level line and the planet name must come out as consecutive lines of the output,
            // with the name capitalised.
            Assert.Contains("[640,240] LEVEL 6\n[640,280] Goigoa\n", output);
        }

        [Fact]
        public void TheLevelDoesNotEndWhileAWinkleLives()
        {
            RailGunCharlie game;
            // One enabled winkle is kept alive every frame from frame 10 on, while all other
            // aliens are killed.
            GameRunner.Run("1 A\n200\n", GameRunner.NewSaveRoot(), g => g.Components.Add(new FrameAction(g, 10, r => KillAliens(r, 1))), out game);

            Assert.Equal(1, game.LevelManager.Level);
        }

        [Fact]
        public void LosingEveryPodTurnsThePlanetMutant()
        {
            RailGunCharlie game;
            GameRunner.Run("1 A\n30\n", GameRunner.NewSaveRoot(), g => g.Components.Add(new FrameAction(g, 10, r =>
            {
                // All pods are disabled again on every frame from frame 10, not just once.
                foreach (Pod pod in r.PodRenderer.Pods)
                    pod.Enabled = false;
            })), out game);

            Assert.Equal(Planetoid.RenderModes.mutant, game.Planet.RenderMode);
            foreach (Lander lander in game.LanderRenderer.Landers)
            {
                if (lander.Enabled)
                    Assert.Equal(Lander.Types.Mutant, lander.Type);
            }
            // Ground rocks stand at R - 20 from the centre; mutant rocks are placed anywhere else.
            Assert.NotEmpty(game.RockRenderer.EnabledRocks);
            foreach (GameEntity rock in game.RockRenderer.EnabledRocks)
                Assert.NotEqual(game.Planet.Radius - 20f, rock.Altitude);
        }

        [Fact]
        public void TheLevelsCountsReachTheRenderers()
        {
            RailGunCharlie game;
            // The shorter Run overload makes a fresh save folder and adds no FrameAction.
            GameRunner.Run("1 A\n1\n", out game);
            LevelData data = game.LevelManager.LevelData;

            // Each count from the level's data must match the enabled entities its renderer holds.
            Assert.Equal(data.Pods, game.PodRenderer.EnabledPods.Count);
            Assert.Equal(data.MinLanderCount, game.LanderRenderer.Landers.FindAll(l => l.Enabled).Count);
            Assert.Equal(data.Beetles, game.BeetleRenderer.Beetles.FindAll(b => b.Enabled).Count);
            Assert.NotEmpty(game.WinkleRenderer.EnabledWinkles);
        }

        [Fact]
        public void DifficultyRisesWithTheLevelAndTheDifficultyOption()
        {
            Assert.True(LevelManager.GetLevelDifficulty(0.5f, 2) > LevelManager.GetLevelDifficulty(0.5f, 1));
            Assert.True(LevelManager.GetLevelDifficulty(1f, 1) > LevelManager.GetLevelDifficulty(0f, 1));
            // At level 40 with the option at 1, the difficulty must be exactly 1.5.
            Assert.Equal(1.5f, LevelManager.GetLevelDifficulty(1f, 40));
        }
    }
}
