using System.Text;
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
            for (int i = 0; i < times; i++)
                script.Append("1 " + control + "\n1\n");
            return script.ToString();
        }

        [Fact]
        public void TheTitleMenuShowsAtStartAndPlayStartsLevelOne()
        {
            RailGunCharlie game;
            string output = GameRunner.Run("10\nshot\n" + Press("A", 1) + Fade + "shot\n", out game);

            string title = output.Substring(0, output.IndexOf("LEVEL 1"));
            Assert.Contains("RAIL GUN CHARLIE", title);
            Assert.Contains("[400,180] >\n[440,180] Play\n[440,220] Options\n[440,260] High Scores\n[440,300] Exit", title);
            Assert.Equal(RailGunCharlie.GameStates.Playing, game.GameState);
            Assert.True(game.PlayerRailGun.Enabled);
            Assert.False(game.Menu.Visible);
        }

        [Fact]
        public void ChangedOptionsAreSavedOnLeavingAndShownAfterARestart()
        {
            string saveRoot = GameRunner.NewSaveRoot();
            string toOptions = Press("DPadDown", 1) + Press("A", 1) + Fade;
            // Music off, Music Volume up, Difficulty up, then up past the top to Viewing Angle.
            string changes = Press("A", 1) + Press("DPadDown", 2) + Press("DPadRight", 1) + Press("DPadDown", 2)
                + Press("LeftThumbstickRight", 1) + Press("DPadUp", 5) + Press("DPadRight", 1);
            RailGunCharlie game;
            GameRunner.Run(toOptions + changes + Press("B", 1) + Fade, saveRoot, null, out game);
            Assert.Equal(RailGunCharlie.GameStates.TitleMenu, game.GameState);

            string output = GameRunner.Run(toOptions + "shot\n", saveRoot, null, out game);

            Assert.Contains("[440,180] Music\n[840,180] Off", output);
            Assert.Contains("[440,260] Music Volume\n[840,260] 70%", output);
            Assert.Contains("[440,340] Difficulty\n[840,340] Hard", output);
            Assert.Contains("[440,580] Viewing Angle\n[840,580] 60%", output);
            Assert.Equal(48f, game.MatrixContainer.FieldOfViewAngle, 3);
            Assert.Equal(0f, game.SoundManager.MusicVolume);
        }
    }
}
