/*
 * Drives the game through scripted controller input and checks its title menu, options, high score
 * table, pause menu, quitting and game over. Each test builds a script of frame counts, held
 * controls and shot requests, passes it to GameRunner.Run, then checks the printed screens and the
 * game object handed back. Printed text lines carry their screen position in brackets, so the
 * assertions pin both wording and layout. Tests that need state across runs reuse one save root,
 * and FrameAction components inject score changes or game over from inside the running game.
 */
using System;
using System.IO;
using System.Text;
using Labs.Games.RGC.Entity.HighScore;
using Labs.Games.RGC.Entity.Options;
using Labs.Games.RGC.Helper;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Labs.Games.RGC.Tests
{
    public class StateTests
    {
        /// <summary>
        /// Frames enough for a change of state to fade up and switch.
        /// </summary>
        const string Fade = "40\n";

        /// <summary>
        /// Presses a control the given number of times, releasing it after each.
        /// </summary>
        static string Press(string control, int times)
        {
            StringBuilder script = new StringBuilder();
            // Each press costs two frames, one held and one released; without the released frame
            // the next press would read as a held button and not as a new press. For example,
            // Press("A", 2) gives "1 A\n1\n1 A\n1\n".
            for (int i = 0; i < times; i++)
                script.Append("1 " + control + "\n1\n");
            return script.ToString();
        }

        [Fact]
        public void TheTitleMenuShowsAtStartAndPlayStartsLevelOne()
        {
            RailGunCharlie game;
            string output = GameRunner.Run("10\nshot\n" + Press("A", 1) + Fade + "shot\n", out game);

            // Everything printed before the first LEVEL 1 belongs to the title shot; if LEVEL 1
            // never appears, IndexOf returns -1 and Substring throws, failing the test.
            string title = output.Substring(0, output.IndexOf("LEVEL 1"));
            Assert.Contains("RAIL GUN CHARLIE", title);
            // The cursor sits 40 pixels left of the chosen item, and menu rows run 40 pixels apart
            // from 180.
            Assert.Contains("[400,180] >\n[440,180] Play\n[440,220] Options\n[440,260] High Scores\n[440,300] Exit", title);
            Assert.Equal(RailGunCharlie.GameStates.Playing, game.GameState);
            Assert.True(game.PlayerRailGun.Enabled);
            Assert.False(game.Menu.Visible);
        }

        [Fact]
        public void ChangedOptionsAreSavedOnLeavingAndShownAfterARestart()
        {
            string saveRoot = GameRunner.NewSaveRoot();
            // One DPadDown moves the title cursor from Play to Options.
            string toOptions = Press("DPadDown", 1) + Press("A", 1) + Fade;
            // Music off, Music Volume up, Difficulty up, then up past the top to Viewing Angle.
            string changes = Press("A", 1) + Press("DPadDown", 2) + Press("DPadRight", 1) + Press("DPadDown", 2)
                + Press("LeftThumbstickRight", 1) + Press("DPadUp", 5) + Press("DPadRight", 1);
            RailGunCharlie game;
            // B leaves the options screen, which saves the changes under saveRoot before the fade
            // back to the title.
            GameRunner.Run(toOptions + changes + Press("B", 1) + Fade, saveRoot, null, out game);
            Assert.Equal(RailGunCharlie.GameStates.TitleMenu, game.GameState);

            // A second run on the same save root starts a new game, so the values shown can only
            // come from the saved options.
            string output = GameRunner.Run(toOptions + "shot\n", saveRoot, null, out game);

            Assert.Contains("[440,180] Music\n[840,180] Off", output);
            Assert.Contains("[440,260] Music Volume\n[840,260] 70%", output);
            Assert.Contains("[440,340] Difficulty\n[840,340] Hard", output);
            // Option rows step down 40 pixels from 180, so Viewing Angle at 580 is the eleventh
            // and last row; five DPadUp presses from Difficulty at 340 pass Music at the top and
            // wrap to it.
            Assert.Contains("[440,580] Viewing Angle\n[840,580] 60%", output);
            Assert.Equal(48f, game.MatrixContainer.FieldOfViewAngle, 3);
            // Music volume reads zero because Music is off, even though its setting was raised to
            // 70%.
            Assert.Equal(0f, game.SoundManager.MusicVolume);
        }

        [Fact]
        public void TheHighScoreTableListsItsFourSeededEntries()
        {
            RailGunCharlie game;
            // Two DPadDown presses move the title cursor from Play to High Scores.
            string output = GameRunner.Run(Press("DPadDown", 2) + Press("A", 1) + Fade + "shot\n", out game);

            Assert.Contains("[640,100] HIGH SCORES", output);
            // Table rows step 32 pixels down from 212, with columns for rank, name, level and
            // score.
            Assert.Contains("[360,212] 1\n[440,212] Ace\n[760,212] 13\n[960,212] 500000", output);
            Assert.Contains("[360,244] 2\n[440,244] Blaze\n[760,244] 11\n[960,244] 250000", output);
            Assert.Contains("[360,276] 3\n[440,276] Comet\n[760,276] 7\n[960,276] 125000", output);
            Assert.Contains("[360,308] 4\n[440,308] Dash\n[760,308] 5\n[960,308] 68030", output);
            // The fifth rank shows a dash in place of a name, so only four entries are seeded.
            Assert.Contains("[360,340] 5\n[440,340] -", output);
        }

        [Fact]
        public void StartPausesPlayWhereDifficultyCannotChangeAndResumeGoesOn()
        {
            // Options from the pause menu: Difficulty stepped right, chosen and stepped left.
            string script = Press("A", 1) + "60\n" + Press("Start", 1) + Fade + "shot\n"
                + Press("DPadDown", 1) + Press("A", 1) + Fade + Press("DPadDown", 4)
                + Press("DPadRight", 1) + Press("A", 1) + Press("DPadLeft", 1) + "shot\n"
                + Press("B", 1) + Fade + Press("A", 1) + Fade;
            RailGunCharlie game;
            // The injected action gives the game a score of 1234 once play has begun, so the final
            // check can tell a resumed game from a new one starting at zero.
            string output = GameRunner.Run(script, GameRunner.NewSaveRoot(), g => g.Components.Add(new FrameAction(g, 30, r =>
            {
                // The zero-score check stops any later call from writing the score again.
                if (r.GameState == RailGunCharlie.GameStates.Playing && r.ScoreManager.Score == 0)
                    r.ScoreManager.Score = 1234;
            })), out game);

            Assert.Contains("[640,100] PAUSED\n[440,180] Resume\n[400,220] >\n[440,220] Options\n[440,260] Quit", output);
            Assert.Contains("[440,340] Difficulty\n[840,340] Normal", output);
            // Stepping right, choosing and stepping left while paused all leave Difficulty at
            // Normal, whose scalar value is 0.5.
            Assert.Equal(0.5f, game.Options.Difficulty.ScalarValue);
            Assert.Equal(RailGunCharlie.GameStates.Playing, game.GameState);
            // The score of 1234 survived the return to play, so the game went on and did not
            // restart.
            Assert.Equal(1234, game.ScoreManager.Score);
        }

        [Fact]
        public void ASmartBombInFlightEndsWithItsGame()
        {
            // B, then Quit from the pause menu and Play again.
            string script = Press("A", 1) + "60\n" + Press("B", 1) + Press("Start", 1) + Fade
                + Press("DPadDown", 2) + Press("A", 1) + Fade + Press("A", 1) + "180\nshot\n";
            RailGunCharlie game;
            // In the pause menu, two DPadDown presses reach Quit; A on the title menu then starts
            // a new game that runs for 180 frames.
            string output = GameRunner.Run(script, out game);

            Assert.Contains("[640,240] LEVEL 1", output);
            Assert.Equal(0, game.ScoreManager.Score);
            // The bomb fired before quitting must not carry into the new game: no score comes from
            // it and no thunder 2 line is printed.
            Assert.DoesNotContain("thunder 2", output);
        }

        [Fact]
        public void AStickHeldAsTheMenuOpensIsNoNewPress()
        {
            RailGunCharlie game;
            // LeftThumbstickUp is already held when Start opens the pause menu and stays held
            // through the fade; had it counted as a new press, the cursor would have left Resume.
            string output = GameRunner.Run("1 A\n60 LeftThumbstickUp\n1 Start LeftThumbstickUp\n40 LeftThumbstickUp\nshot\n", out game);

            Assert.Contains("[640,100] PAUSED\n[400,180] >\n[440,180] Resume", output);
        }

        [Fact]
        public void BHeldFromThePauseMenuIntoPlayFiresNoSmartBomb()
        {
            RailGunCharlie game;
            // B, pressed in the pause menu, takes the game back into play and stays held for 40
            // frames; three smart bombs, both in state and on screen, show the held button fired
            // none.
            string output = GameRunner.Run(Press("A", 1) + "60\n" + Press("Start", 1) + Fade + "40 B\nshot\n", out game);

            Assert.Equal(RailGunCharlie.GameStates.Playing, game.GameState);
            Assert.Equal(3, game.PlayerRailGun.SmartBombs);
            Assert.Contains("SMART BOMBS 3", output);
        }

        [Fact]
        public void AScoreThatMakesTheTableGoesInAtGameOverAndStaysAfterARestart()
        {
            string saveRoot = GameRunner.NewSaveRoot();
            RailGunCharlie game;
            // The injected action sets a score of 300000 and ends the game from inside play.
            string output = GameRunner.Run(Press("A", 1) + "100\nshot\n", saveRoot, g => g.Components.Add(new FrameAction(g, 60, r =>
            {
                r.ScoreManager.Score = 300000;
                r.GameOver();
            })), out game);

            // Made on Normal, it weighs three times its score and ranks above Ace's 500000, seeded
            // on Very Easy.
            string row = "[360,212] 1\n[440,212] " + game.GamerTag + "\n[760,212] 1\n[960,212] 300000";
            Assert.Contains("[640,100] GAME OVER", output);
            // NEW at x 280 marks the row just inserted, to the left of its rank.
            Assert.Contains("[280,212] NEW\n" + row, output);
            Assert.Contains("[440,244] Ace", output);
            // The table still holds ten entries after the insert.
            Assert.Equal(10, game.HighScores.HighScores.Count);

            // Opening the table in a new run on the same save root shows that the inserted row was
            // saved.
            output = GameRunner.Run(Press("DPadDown", 2) + Press("A", 1) + Fade + "shot\n", saveRoot, null, out game);
            Assert.Contains(row, output);
        }

        [Fact]
        public void QuitReturnsToTheTitleMenuAndExitEndsRun()
        {
            // In the pause menu, DPadUp from Resume wraps to Quit.
            string quit = Press("A", 1) + "60\n" + Press("Start", 1) + Fade + Press("DPadUp", 1) + Press("A", 1) + Fade;
            // On the title menu, DPadUp from Play wraps to Exit; the run ends during the 60
            // frames, so the last shot is never taken.
            string exit = Press("DPadUp", 1) + Press("A", 1) + "60\nshot\n";
            RailGunCharlie game;
            string output = GameRunner.Run(quit + "shot\n" + exit, out game);

            Assert.Contains("[640,100] RAIL GUN CHARLIE", output);
            Assert.DoesNotContain("LEVEL 1", output);
            // Splitting on the shot heading leaves one piece, so only the title-menu shot was
            // printed.
            Assert.Single(output.Split(new string[] { "== shot" }, StringSplitOptions.RemoveEmptyEntries));
            Assert.False(game.PlayerRailGun.Enabled);
        }

        [Fact]
        public void SavedAndLoadedOptionsKeepTheirValuesViewingAngleIncluded()
        {
            // The environment variable is set for the whole process and points storage at a fresh
            // folder; ending the selector on its own begin result gets the device at once.
            Environment.SetEnvironmentVariable("XNA_SAVE_ROOT", GameRunner.NewSaveRoot());
            StorageDevice device = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(null, null));
            OptionContainer saved = new OptionContainer("RGC");
            saved.ViewingAngle.ScalarValue = 0.9f;
            saved.Invert.BoolValue = false;
            StorageManager.SaveOptions(device, saved);

            OptionContainer loaded = new OptionContainer("RGC");
            StorageManager.LoadOptions(device, loaded);

            Assert.Equal(0.9f, loaded.ViewingAngle.ScalarValue);
            Assert.False(loaded.Invert.BoolValue);
            Assert.Contains(loaded.ViewingAngle, loaded.AvailableOptions);
            // Equal counts show that loading neither drops nor adds options, and the Contains
            // check finds the loaded Viewing Angle among them.
            Assert.Equal(saved.AvailableOptions.Count, loaded.AvailableOptions.Count);
        }

        [Fact]
        public void ALowScoreAtGameOverLeavesTheTableAsItWas()
        {
            string saveRoot = GameRunner.NewSaveRoot();
            HighScore[] before = null;
            RailGunCharlie game;
            GameRunner.Run(Press("A", 1) + "100\n", saveRoot, g => g.Components.Add(new FrameAction(g, 60, r =>
            {
                // Only the first call seeds and snapshots the table, so the snapshot always shows
                // the table as it was before game over.
                if (before == null)
                {
                    // Fills ranks 5 to 10 with 6000 down to 1000 (i = 4 gives 6000, i = 9 gives
                    // 1000), so the table is full before game over.
                    for (int i = 4; i < 10; i++)
                        r.HighScores.HighScores[i].Score = 1000 * (10 - i);
                    before = r.HighScores.HighScores.ToArray();
                }
                // Every call sets the score to 500 and ends the game.
                r.ScoreManager.Score = 500;
                r.GameOver();
            })), out game);

            Assert.Equal(RailGunCharlie.GameStates.GameOver, game.GameState);
            Assert.Equal(before, game.HighScores.HighScores.ToArray());
            Assert.Null(game.HighScores.LastInserted);
            // No high score file was written in the game's folder under the save root.
            Assert.False(File.Exists(Path.Combine(saveRoot, "Rail Gun Charlie (Save)", "RGCHighScores.sav")));
        }
    }
}
