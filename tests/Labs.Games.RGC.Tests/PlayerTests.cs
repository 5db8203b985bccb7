/*
 * Plays short games through Play and checks the player's rail gun: the HUD counts, stick movement,
 * camera placement and tilt, bolts, smart bombs, hits against the shield, game over, gyro kill
 * scores, the 10000-point bonus, shadow hand-off and radar labels. Play puts "1 A" in front of
 * each script and adds a single FrameAction from frame 1 that counts frames and passes the number
 * to the test's callback. By default it also holds the shield at full alpha on every frame. Tests
 * that need a changed option call GameRunner.Run directly with a setup callback, then read the
 * game and its captured console text.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Labs.Games.RGC.Components;
using Labs.Games.RGC.Entity;
using Xunit;

namespace Labs.Games.RGC.Tests
{
    /// <summary>
    /// The player's rail gun through the game: a new game starts in play, the script drives the
    /// pad, and a FrameAction looks at (or pokes) the game once a frame before the gun's own
    /// update.
    /// </summary>
    public class PlayerTests
    {
        static string Play(string script, Action<RailGunCharlie, int> onFrame, bool shielded, out RailGunCharlie game)
        {
            // Counted from 1; shielded keeps the shield up, so stray enemy fire and pods cost no
            // lives in tests that are not about hits.
            int frame = 0;
            return GameRunner.Run("1 A\n" + script, GameRunner.NewSaveRoot(), g => g.Components.Add(new FrameAction(g, 1, r =>
            {
                frame++;
                // The shield is set before onFrame runs, so a callback can still lower it for that
                // frame.
                if (shielded)
                    r.CharlieShield.Alpha = 1f;
                if (onFrame != null)
                    onFrame(r, frame);
            })), out game);
        }

        static string Play(string script, Action<RailGunCharlie, int> onFrame, out RailGunCharlie game)
        {
            // The default keeps the shield held up.
            return Play(script, onFrame, true, out game);
        }

        [Fact]
        public void NewGameShowsThreeLivesAndThreeSmartBombs()
        {
            RailGunCharlie game;
            string output = Play("30\nshot\n", null, out game);

            // The HUD counts are read from the captured console text, not from fields.
            Assert.Contains("LIVES 3", output);
            Assert.Contains("SMART BOMBS 3", output);
            Assert.Equal(0, game.ScoreManager.Score);
        }

        [Fact]
        public void LeftStickDrivesThePlayerOverThePlanet()
        {
            Vector2 start = Vector2.Zero;
            RailGunCharlie game;
            // start is the gun's position at frame 30; after the run the gun's X must have dropped
            // by more than 0.02 from there.
            Play("30\n90 LeftThumbstickUp\n", (g, f) => { if (f == 30) start = g.PlayerRailGun.PositionXY; }, out game);

            // Heading 0 runs along -X of PositionXY.
            Assert.True(start.X - game.PlayerRailGun.PositionXY.X > 0.02f, "moved " + (start.X - game.PlayerRailGun.PositionXY.X));
        }

        [Fact]
        public void TheCameraFollowsBehindTheGunLookingAlongIt()
        {
            RailGunCharlie game;
            Play("150\n60 LeftThumbstickLeft LeftThumbstickUp\n", null, out game);

            RailGun gun = game.PlayerRailGun;
            CameraProcessor camera = game.CameraProcessor;
            // Forward is the gun's local forward turned by its orientation to the planet,
            // normalised so the dot products below act as signed projections.
            Vector3 forward = Vector3.Normalize(Vector3.TransformNormal(Vector3.Forward, gun.OrientationToPlanet));
            float distance = Vector3.Distance(camera.CameraPosition, gun.AbsolutePosition);
            Assert.InRange(distance, 500f, 800f);
            // A positive projection of camera-to-gun on forward puts the camera behind the gun;
            // the next check puts the look-at point beyond it.
            Assert.True(Vector3.Dot(gun.AbsolutePosition - camera.CameraPosition, forward) > 0f);
            Assert.True(Vector3.Dot(camera.CameraLookAt - gun.AbsolutePosition, forward) > 0f);
            // The gun is in front of the view (negative Z in view space).
            Assert.True(Vector3.Transform(gun.AbsolutePosition, game.MatrixContainer.ViewMatrix).Z < 0f);
        }

        [Fact]
        public void RightStickTiltsTheViewTheWayInvertSays()
        {
            RailGunCharlie game;
            Play("30\n30 RightThumbstickUp\n", null, out game);
            // This first run leaves the options as they are, so its result reflects the default
            // Invert setting.
            float inverted = LookHeight(game);
            // The second run uses GameRunner.Run directly, with no FrameAction, and sets Invert
            // off before the game starts; the same game variable is reused.
            GameRunner.Run("1 A\n30\n30 RightThumbstickUp\n", GameRunner.NewSaveRoot(), g => g.Options.Invert.BoolValue = false, out game);
            float straight = LookHeight(game);

            Assert.True(inverted < 0f, "inverted " + inverted);
            Assert.True(straight > 0f, "straight " + straight);
        }

        static float LookHeight(RailGunCharlie game)
        {
            RailGun gun = game.PlayerRailGun;
            Vector3 up = Vector3.Normalize(Vector3.TransformNormal(Vector3.Up, gun.OrientationToPlanet));
            // Projects the camera's target look-at, taken relative to the gun, onto the gun's up
            // axis: negative means the view tilts below the gun, positive above.
            return Vector3.Dot(game.CameraProcessor.CameraTargetLookAt - gun.AbsolutePosition, up);
        }

        [Fact]
        public void TriggerFiresBoltsThatFlyAndExpire()
        {
            int mostInFlight = 0;
            float vibro = 0f;
            RailGunCharlie game;
            Play("30\n30 RightTrigger\n120\n", (g, f) =>
            {
                // No gyro hovers in the line of fire to stop the bolts early.
                g.GyroRenderer.ResetGyros();
                // Keeps the highest number of enabled bolts seen in any one frame.
                mostInFlight = Math.Max(mostInFlight, g.PlayerRailGun.LaserBolts.FindAll(lb => lb.Enabled).Count);
                if (f == 60)
                {
                    // VibroAmount is sampled only at frame 60; by the end of the run it must be
                    // back to exactly 0.
                    vibro = g.PlayerRailGun.VibroAmount;
                }
            }, out game);

            Assert.True(mostInFlight >= 4, "bolts in flight " + mostInFlight);
            Assert.True(vibro > 0f);
            Assert.Equal(0f, game.PlayerRailGun.VibroAmount);
            Assert.DoesNotContain(game.PlayerRailGun.LaserBolts, lb => lb.Enabled);
        }

        [Fact]
        public void BFiresASmartBombOnlyWhileThereAreAny()
        {
            RailGunCharlie game;
            // B is pressed four times against a start of three bombs.
            string output = Play("30\n5 B\n5\n5 B\n5\n5 B\n5\n5 B\n5\nshot\n", null, out game);

            Assert.Equal(0, game.PlayerRailGun.SmartBombs);
            // Three spheres and zero bombs left mean the fourth press fired nothing.
            Assert.Equal(3, game.SmartBombRenderer.PlasmaSpheres.Count);
            Assert.Contains("SMART BOMBS 0", output);
            // The shards are drawn at the origin of their world matrix, and still lit.
            BasicEffect shard = (BasicEffect)game.Content.Load<Model>("FBX/Charlie/SmartBomb/shard").Meshes[0].Effects[0];
            // The shard's first effect is checked for a NaN light direction after the bombs have
            // been drawn.
            Assert.False(float.IsNaN(shard.DirectionalLight0.Direction.X));
        }

        [Fact]
        public void AHitCostsALifeAndRaisesTheShieldWhichAbsorbsHitsWithoutReArming()
        {
            // For each of three hits: lives and shield alpha before and after.
            int[] livesBefore = new int[3], livesAfter = new int[3];
            float[] alphaBefore = new float[3], alphaAfter = new float[3];
            int hits = 0;
            RailGunCharlie game;
            Play("240\n", (g, f) =>
            {
                // The first at 61 with the shield dropped, the second half a second later, the
                // third once the shield has faded.
                if (hits == 3 || f < 61 || (hits == 1 && f < 91) || (hits == 2 && g.CharlieShield.Visible))
                    return;
                // Only the first hit drops the shield to 0 first, so it gets through; the later
                // hits meet the shield as the game left it.
                if (hits == 0)
                    g.CharlieShield.Alpha = 0f;
                livesBefore[hits] = g.PlayerRailGun.Lives;
                alphaBefore[hits] = g.CharlieShield.Alpha;
                g.PlayerRailGun.HitSomething();
                livesAfter[hits] = g.PlayerRailGun.Lives;
                alphaAfter[hits] = g.CharlieShield.Alpha;
                hits++;
            }, false, out game);

            Assert.Equal(3, hits);
            // Hit one costs a life and sets alpha to 1. Hit two, on a partly faded shield, costs
            // nothing and leaves alpha unchanged. Hit three, after the fade, costs a life again.
            Assert.Equal(livesBefore[0] - 1, livesAfter[0]);
            Assert.Equal(1f, alphaAfter[0]);
            Assert.Equal(livesBefore[1], livesAfter[1]);
            Assert.InRange(alphaAfter[1], 0.01f, 0.99f);
            Assert.Equal(alphaBefore[1], alphaAfter[1]);
            Assert.Equal(livesBefore[2] - 1, livesAfter[2]);
        }

        [Fact]
        public void LosingTheLastLifeEndsTheGame()
        {
            RailGunCharlie game;
            Play("360\n", (g, f) =>
            {
                // From frame 61, a hit lands every frame while lives remain, so the three lives
                // are gone within three frames.
                if (f > 60 && g.PlayerRailGun.Lives > 0)
                {
                    // A dropped shield lets this frame's hit through, whatever hit it last.
                    g.CharlieShield.Alpha = 0f;
                    g.PlayerRailGun.HitSomething();
                }
            }, false, out game);

            Assert.Equal(0, game.PlayerRailGun.Lives);
            // At zero lives the gun is disabled as well as the game being over.
            Assert.False(game.PlayerRailGun.Enabled);
            Assert.Equal(RailGunCharlie.GameStates.GameOver, game.GameState);
        }

        [Fact]
        public void BoltsKillAGyroForItsDifficultyAdjustedScore()
        {
            Gyro gyro = null;
            int scoreBefore = 0;
            RailGunCharlie game;
            Play("120\n", (g, f) =>
            {
                if (f < 10)
                    return;
                // The first call, at frame 10, picks the first enabled gyro and records the score
                // before the kill.
                if (gyro == null)
                {
                    gyro = g.GyroRenderer.Gyros.Find(x => x.Enabled);
                    scoreBefore = g.ScoreManager.Score;
                }
                // Three of the gun's own bolts, left where the gyro is, each frame until it dies:
                // the bolts after the one that kills it do not kill it again.
                for (int i = 0; i < 3; i++)
                {
                    // Only a disabled bolt is reused. It is spawned at the gyro's position
                    // relative to the planet with zero velocity, and spawning stops once the gyro
                    // is disabled.
                    LaserBolt bolt = g.PlayerRailGun.LaserBolts.Find(b => !b.Enabled);
                    if (gyro.Enabled && bolt != null)
                        bolt.Spawn(gyro.AbsolutePosition - g.Planet.Position, Vector3.Zero, 1.0, g.Planet);
                }
            }, out game);

            Assert.False(gyro.Enabled);
            // The reward is 500 times the difficulty, floored at 0.5, then truncated: for example
            // 250 at difficulty 0.3, and 600 at 1.2.
            Assert.Equal(scoreBefore + (int)(500 * Math.Max(0.5f, game.LevelManager.LevelDifficulty)), game.ScoreManager.Score);
        }

        [Fact]
        public void TenThousandPointsAddALifeAndASmartBomb()
        {
            RailGunCharlie game;
            // The score is set to 10000 once, at frame 30; a life and a smart bomb are each added
            // to the starting three.
            string output = Play("30\n300\nshot\n", (g, f) => { if (f == 30) g.ScoreManager.Score = 10000; }, out game);

            Assert.Equal(4, game.PlayerRailGun.Lives);
            Assert.Equal(4, game.PlayerRailGun.SmartBombs);
            Assert.Contains("LIVES 4", output);
        }

        [Fact]
        public void TheGunHandsItsShadowOverOnceAFrame()
        {
            int most = 0;
            RailGunCharlie game;
            GameRunner.Run("1 A\n60\n", GameRunner.NewSaveRoot(), g =>
            {
                // After every other update, before the frame is drawn.
                FrameAction probe = new FrameAction(g, 1, r =>
                {
                    r.CharlieShield.Alpha = 1f;
                    // The probe adds the gun's shadow once more itself; the count must still never
                    // exceed one.
                    r.PlayerRailGun.AddShadow(r.PlayerRailGun.SurfaceOrientationToPlanet);
                    // Reflection reads ShadowRenderer's non-public instance field Shadows and
                    // casts it to List<GameEntity>, so the test breaks if that field is renamed or
                    // changes type.
                    System.Collections.Generic.List<GameEntity> shadows = (System.Collections.Generic.List<GameEntity>)typeof(ShadowRenderer)
                        .GetField("Shadows", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(r.ShadowRenderer);
                    most = Math.Max(most, shadows.FindAll(e => e == r.PlayerRailGun).Count);
                });
                // The highest UpdateOrder puts this probe after the other components' updates,
                // unlike the usual FrameAction, which runs before them.
                probe.UpdateOrder = int.MaxValue;
                g.Components.Add(probe);
            }, out game);

            Assert.Equal(1, most);
        }

        [Fact]
        public void RadarNamesNearbyEntitiesOnlyWhileHudLabelsIsOn()
        {
            RailGunCharlie game;
            string on = Play("60\nshot\n", null, out game);
            // The second run turns HudLabels off before the game starts and, unlike Play, does not
            // hold the shield up.
            string off = GameRunner.Run("1 A\n60\nshot\n", GameRunner.NewSaveRoot(), g => g.Options.HudLabels.BoolValue = false, out game);

            Assert.Contains("] Gyro", on);
            Assert.DoesNotContain("] Gyro", off);
            // The HUD still prints with labels off, so the missing gyro label cannot come from
            // empty output.
            Assert.Contains("LIVES 3", off);
        }
    }
}
