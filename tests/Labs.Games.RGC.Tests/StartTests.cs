/*
 * Checks that the game starts: a scripted run prints its first play screen, and a missing content
 * asset makes start fail with a ContentLoadException that names the asset.
 */
using System.IO;
using Microsoft.Xna.Framework.Content;
using Xunit;

namespace Labs.Games.RGC.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartRunsItsFramesAndPrintsTheFirstScreen()
        {
            RailGunCharlie game;
            // One frame holding A and sixty plain frames come before the shot, which the output
            // heads as frame 62.
            string output = GameRunner.Run("1 A\n60\nshot\n", out game);

            Assert.Contains("== shot frame 62 ==", output);
            Assert.Contains("LEVEL 1", output);
            Assert.Contains(game.Planet.Name, output);
        }

        [Fact]
        public void StartFailsNamingAMissingAsset()
        {
            // Content is copied into a fresh folder so that deleting the pod asset leaves the
            // build output's Content folder, which other runs load from, intact.
            string content = Path.Combine(GameRunner.NewSaveRoot(), "Content");
            CopyFolder(Path.Combine(System.AppContext.BaseDirectory, "Content"), content);
            File.Delete(Path.Combine(content, "FBX", "Pod", "pod.xnb"));

            RailGunCharlie game;
            ContentLoadException e = Assert.Throws<ContentLoadException>(() =>
                GameRunner.Run("1\n", GameRunner.NewSaveRoot(), g => g.Content.RootDirectory = content, out game));
            Assert.Contains("FBX/Pod/pod", e.Message);
        }

        static void CopyFolder(string from, string to)
        {
            // GetFiles with AllDirectories lists every file in all subfolders. Each target folder
            // is created before its copy, and File.Copy throws if a target already exists, so the
            // destination should be new.
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }
    }
}
