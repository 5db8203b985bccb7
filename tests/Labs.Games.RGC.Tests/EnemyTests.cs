using System;
using Labs.Games.RGC.Components;
using Labs.Games.RGC.Entity;
using Labs.Games.RGC.Entity.Monsters;
using Labs.Games.RGC.Entity.WeaponEffects;
using Microsoft.Xna.Framework;
using Xunit;

namespace Labs.Games.RGC.Tests
{
    public class EnemyTests
    {
        /// <summary>
        /// Chooses Play on the title menu, then runs the game idle for the given frames of play
        /// with an action on every one of them, counted from 1; the player keeps three lives, so
        /// the gyro's fire does not end the game.
        /// </summary>
        static RailGunCharlie Play(int frames, Action<RailGunCharlie, int> action)
        {
            RailGunCharlie game;
            GameRunner.Run(Script(frames), GameRunner.NewSaveRoot(), g => g.Components.Add(Playing(g, r =>
            {
                r.PlayerRailGun.Lives = 3;
            }, action)), out game);
            return game;
        }

        /// <summary>
        /// Play chosen, the fade into play, then the frames.
        /// </summary>
        static string Script(int frames)
        {
            return "1 A\n1\n40\n" + frames + "\n";
        }

        /// <summary>
        /// Calls the actions on every frame of play, counting those frames from 1.
        /// </summary>
        static FrameAction Playing(RailGunCharlie g, Action<RailGunCharlie> before, Action<RailGunCharlie, int> action)
        {
            int frame = 0;
            return new FrameAction(g, 1, r =>
            {
                if (r.GameState == RailGunCharlie.GameStates.Playing)
                {
                    before(r);
                    action(r, ++frame);
                }
            });
        }

        /// <summary>
        /// One of the player's bolts, standing still at the target's centre.
        /// </summary>
        static void Shoot(RailGunCharlie r, GameEntity target)
        {
            LaserBolt lb = r.PlayerRailGun.LaserBolts.Find(b => !b.Enabled);
            lb.Spawn(target.AbsolutePosition - r.Planet.Position, Vector3.Zero, 1.0, r.Planet);
        }

        /// <summary>
        /// What a kill of this score adds at level 1 (difficulty 0.6).
        /// </summary>
        static int Adjusted(RailGunCharlie r, int score)
        {
            return (int)(score * Math.Max(0.5f, r.LevelManager.LevelDifficulty));
        }

        [Fact]
        public void ABeetleWalksThenDiesToBoltsWithItsScore()
        {
            Beetle beetle = null;
            Vector2 start = Vector2.Zero;
            int scoreBefore = 0, expected = 0;
            RailGunCharlie game = Play(120, (r, f) =>
            {
                if (f == 1)
                {
                    beetle = r.BeetleRenderer.Beetles.Find(b => b.Enabled);
                    start = beetle.PositionXY;
                }
                if (f == 90)
                {
                    // Nothing passing by takes the bolts too.
                    r.NoxinSwarmerRenderer.Reset();
                    r.WinkleRenderer.Winkles.ForEach(w => w.Enabled = false);
                    beetle.Life = 2;
                    scoreBefore = r.ScoreManager.Score;
                    expected = Adjusted(r, beetle.Score);
                }
                if (f >= 90 && beetle.Enabled)
                    Shoot(r, beetle);
            });

            Assert.NotEqual(start, beetle.PositionXY);
            Assert.False(beetle.Enabled);
            Assert.Equal(scoreBefore + expected, game.ScoreManager.Score);
        }

        [Fact]
        public void ABomberFiresItsOwnGunAndDies()
        {
            Bomber bomber = null;
            NoxinGun gun = null;
            bool fired = false;
            Play(240, (r, f) =>
            {
                if (f == 1)
                {
                    bomber = r.BomberRenderer.SpawnBomber(r.PlayerRailGun.PositionXY + new Vector2(0.05f, 0f));
                    gun = bomber.NoxinGun;
                }
                // A gun that fired has its delay set forward; an idle one only counts down.
                fired |= gun.FireDelay > 0;
                if (f == 200)
                    bomber.Life = 1;
                if (f >= 200 && bomber.Enabled)
                    Shoot(r, bomber);
            });

            Assert.NotNull(gun);
            Assert.True(fired);
            Assert.False(bomber.Enabled);
            Assert.False(gun.Enabled);
        }

        /// <summary>
        /// Puts the first lander low down between the warp gates, away from the player, and the
        /// first pod on the ground beside it, so the lander takes it at once.
        /// </summary>
        static void OfferPod(RailGunCharlie r, out Lander lander, out Pod pod)
        {
            lander = r.LanderRenderer.Landers.Find(l => l.Enabled);
            lander.PositionXY = new Vector2(0.5f, 0.3f);
            lander.Altitude = 400f;
            pod = r.PodRenderer.Pods[0];
            pod.InsideTransport = false;
            pod.PositionXY = lander.PositionXY + new Vector2(0.002f, 0f);
            pod.PositionXYAcceleration = Vector2.Zero;
            pod.Altitude = 0f;
            pod.AltitudeAccel = 0f;
        }

        [Fact]
        public void ALanderCarriesAPodAwayAndTurnsMutant()
        {
            Lander lander = null;
            Pod pod = null;
            bool carried = false;
            RailGunCharlie game = Play(300, (r, f) =>
            {
                if (f == 1)
                    OfferPod(r, out lander, out pod);
                if (lander.FlightMode == Lander.FlightModes.PickUp && !carried)
                {
                    carried = pod.AssociatedLander == lander;
                    // Nearly at the top of the sky: the next frames get the pod away.
                    lander.Altitude = 2950f;
                }
            });

            Assert.True(carried);
            Assert.Equal(Lander.Types.Mutant, lander.Type);
            Assert.Equal(Lander.FlightModes.MutantAttack, lander.FlightMode);
            Assert.Same(game.PlayerRailGun.RailGunGameEntity, lander.Target);
            Assert.False(pod.Enabled);
        }

        [Fact]
        public void AShotCarryingLanderDropsItsPod()
        {
            Lander lander = null;
            Pod pod = null;
            int shotFrame = 0;
            float dropAltitude = 0f;
            bool dropped = false, fell = false;
            Play(300, (r, f) =>
            {
                if (f == 1)
                    OfferPod(r, out lander, out pod);
                if (shotFrame == 0 && lander.FlightMode == Lander.FlightModes.PickUp && lander.Altitude > 600f)
                {
                    shotFrame = f;
                    lander.Life = 5;
                    Shoot(r, lander);
                }
                if (shotFrame > 0 && f == shotFrame + 1)
                {
                    dropped = pod.AssociatedLander == null && lander.FlightMode == Lander.FlightModes.Seek;
                    dropAltitude = pod.Altitude;
                }
                if (shotFrame > 0 && f == shotFrame + 30)
                    fell = pod.Altitude < dropAltitude;
            });

            Assert.True(shotFrame > 0);
            Assert.True(dropped);
            Assert.True(fell);
        }

        [Fact]
        public void AMotherShipReleasesLandersAndDies()
        {
            MotherShip mother = null;
            bool released = false;
            Play(360, (r, f) =>
            {
                if (f == 1)
                    mother = r.MotherShipRenderer.SpawnMotherShip(new Vector2(0.5f, 0.5f));
                released |= r.LanderRenderer.Landers.Exists(l => l.Enabled && l.ParentMotherShip == mother);
                if (f == 300)
                    mother.Life = 1;
                if (f >= 300 && mother.Enabled)
                    Shoot(r, mother);
            });

            Assert.True(released);
            Assert.False(mother.Enabled);
        }

        [Fact]
        public void AnEnemyBoltThatReachesThePlayerCostsALife()
        {
            int livesBefore = 0, livesAfter = 0;
            RailGunCharlie game;
            GameRunner.Run(Script(150), GameRunner.NewSaveRoot(), g => g.Components.Add(Playing(g, r => { }, (r, f) =>
            {
                // No other enemy fires or stays in flight.
                r.GyroRenderer.ResetGyros();
                r.NoxinSwarmerRenderer.Reset();
                r.BeetleRenderer.Reset();
                r.LanderRenderer.ResetLanders();
                if (r.NoxinLaserBoltRenderer.LaserBolts.Exists(b => b.Enabled) && livesBefore == 0)
                    r.NoxinLaserBoltRenderer.LaserBolts.ForEach(b => b.Enabled = false);
                // The shield of the level's start is down after a second.
                if (r.CharlieShield.Alpha <= 0f && livesBefore == 0)
                {
                    livesBefore = r.PlayerRailGun.Lives;
                    Vector3 player = r.PlayerRailGun.PlanetaryPosition;
                    r.NoxinLaserBoltRenderer.SpawnLaserBolt(player * 1.3f, player);
                }
                livesAfter = r.PlayerRailGun.Lives;
            })), out game);

            Assert.Equal(3, livesBefore);
            Assert.Equal(2, livesAfter);
            Assert.False(game.NoxinLaserBoltRenderer.LaserBolts.Exists(b => b.Enabled));
        }

        [Fact]
        public void AWinkleDiesToABoltAndScoresOnce()
        {
            GameEntity winkle = null;
            int scoreBefore = 0, winklesBefore = 0, adjusted = 0;
            RailGunCharlie game = Play(30, (r, f) =>
            {
                if (f == 10)
                {
                    // No swarmer of the same group takes the bolt too.
                    r.NoxinSwarmerRenderer.Reset();
                    winkle = r.WinkleRenderer.EnabledWinkles[0];
                    winklesBefore = r.WinkleRenderer.Winkles.FindAll(w => w.Enabled).Count;
                    scoreBefore = r.ScoreManager.Score;
                    adjusted = Adjusted(r, winkle.Score);
                    Shoot(r, winkle);
                }
            });

            // Winkles of a group can stand together, and one bolt takes them all.
            int killed = winklesBefore - game.WinkleRenderer.Winkles.FindAll(w => w.Enabled).Count;
            Assert.False(winkle.Enabled);
            Assert.Equal(scoreBefore + killed * adjusted, game.ScoreManager.Score);
        }

        /// <summary>
        /// The first enabled swarmer, left alone: no other swarmer or winkle is there to be hit
        /// and scored with it.
        /// </summary>
        static Swarmer Alone(RailGunCharlie r)
        {
            Swarmer swarmer = (Swarmer)r.NoxinSwarmerRenderer.EnabledSwarmers[0];
            foreach (Swarmer other in r.NoxinSwarmerRenderer.Swarmers)
                other.Enabled = other == swarmer;
            r.WinkleRenderer.Winkles.ForEach(w => w.Enabled = false);
            return swarmer;
        }

        [Fact]
        public void ASwarmerKilledByASmartBombScoresOnce()
        {
            Swarmer swarmer = null;
            PlasmaSphereEntity sphere = null;
            int scoreBefore = 0, expected = 0;
            RailGunCharlie game = Play(30, (r, f) =>
            {
                if (f == 1)
                {
                    swarmer = Alone(r);
                    sphere = new PlasmaSphereEntity(r);
                    sphere.AssociatedPlanetoid = r.Planet;
                    sphere.Enabled = true;
                    r.SmartBombRenderer.PlasmaSpheres.Add(sphere);
                    scoreBefore = r.ScoreManager.Score;
                    expected = Adjusted(r, swarmer.Score);
                }
                // The sphere stays half revealed over the swarmer until it dies.
                if (swarmer.Enabled)
                {
                    sphere.PositionXY = swarmer.PositionXY;
                    sphere.StartAltitude = sphere.TargetAltitude = swarmer.Altitude;
                    sphere.Reveal = 0.5f;
                }
                else
                    sphere.Enabled = false;
            });

            Assert.False(swarmer.Enabled);
            Assert.Equal(scoreBefore + expected, game.ScoreManager.Score);
        }

        [Fact]
        public void TwoBoltsAtOnceKillASwarmerOnce()
        {
            Swarmer swarmer = null;
            int scoreBefore = 0, expected = 0;
            RailGunCharlie game = Play(30, (r, f) =>
            {
                if (f == 10)
                {
                    swarmer = Alone(r);
                    scoreBefore = r.ScoreManager.Score;
                    expected = Adjusted(r, swarmer.Score);
                    Shoot(r, swarmer);
                    Shoot(r, swarmer);
                }
            });

            Assert.False(swarmer.Enabled);
            Assert.Equal(scoreBefore + expected, game.ScoreManager.Score);
        }

        [Fact]
        public void ReusedSwarmersLiveAfterTheirFirstUpdate()
        {
            RailGunCharlie game = Play(30, (r, f) =>
            {
                if (f == 10)
                {
                    // As their deaths left them, then placed again as a new level places them.
                    foreach (Swarmer s in r.NoxinSwarmerRenderer.Swarmers)
                    {
                        s.Life = -50;
                        s.Enabled = false;
                    }
                    r.NoxinSwarmerRenderer.ResetSwarmers(r.LevelManager.LevelData.Seed);
                }
            });

            Assert.NotEmpty(game.NoxinSwarmerRenderer.EnabledSwarmers);
        }
    }
}
