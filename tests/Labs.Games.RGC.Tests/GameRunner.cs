using System;
using System.IO;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Labs.Games.RGC.Tests
{
    /// <summary>
    /// Runs the game as Program does, with an input script on standard input, and keeps what it
    /// printed. Saves go to a fresh folder unless one is given.
    /// </summary>
    public static class GameRunner
    {
        public static string NewSaveRoot()
        {
            string root = Path.Combine(Path.GetTempPath(), "rgc-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return root;
        }

        public static string Run(string script, out RailGunCharlie game)
        {
            return Run(script, NewSaveRoot(), null, out game);
        }

        public static string Run(string script, string saveRoot, Action<RailGunCharlie> beforeRun, out RailGunCharlie game)
        {
            Environment.SetEnvironmentVariable("XNA_SAVE_ROOT", saveRoot);
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                Console.SetIn(new StringReader(script));
                Console.SetOut(output);
                game = new RailGunCharlie();
                if (beforeRun != null)
                    beforeRun(game);
                using (game)
                {
                    game.Run();
                }
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            return output.ToString();
        }
    }

    /// <summary>
    /// A component a test adds before Run: it calls its action on every frame from a given one on,
    /// before the game's own components update.
    /// </summary>
    public class FrameAction : GameComponent
    {
        int frame;
        int fromFrame;
        Action<RailGunCharlie> action;

        public FrameAction(RailGunCharlie game, int fromFrame, Action<RailGunCharlie> action)
            : base(game)
        {
            this.fromFrame = fromFrame;
            this.action = action;
        }

        public override void Update(GameTime gameTime)
        {
            if (++frame >= fromFrame)
                action((RailGunCharlie)Game);
        }
    }
}
