/*
 * An enemy that hovers just above the player's rail gun and follows it. While it has life, each
 * update spins it, bobs it on two sine waves, and recomputes its planet-relative position and its
 * bounding sphere. It also casts a shadow when in view, fires laser bolts on a random timer, and
 * loses life to the player's laser bolts and to smart-bomb plasma spheres. FlakHit and Kaboom only
 * spawn explosion effects and sounds for a hit or a kill. Reset has to run before the first
 * update, because the update reads the planetoid, life and bounding radius that Reset assigns.
 */
using System;
using System.Linq;
using Labs.Games.RGC.Entity;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Labs.Games.RGC.Entity.WeaponEffects;
using Labs.Games.RGC.Entity.Particles;
using Labs.Games.RGC.Helper;
namespace Labs.Games.RGC.Components
{
    public class Gyro : GameEntity
    {
        public double FireDelay { get; set; }
        public enum Types { Standard };
        private Random rnd;
        private double nextThrustSprite;
        private Matrix thrustPos;
        public Model GyroModel { get; set; }
        public Model WingModel { get; set; }
        private double startLife;
        private double life;
        private double wavePhase;
        /// <summary>
        /// Setting Life also overwrites startLife, so every decrement made through the property
        /// moves both values together; reading Life returns life.
        /// </summary>
        public double Life
        {
            get { 
                return life; 
            }
            set { 
                startLife = value;
                this.life = startLife;
            }
        }

        public Types Type { get; set; }

        /// <summary>
        /// The constructor only stores the type and seeds a private generator from the tick count;
        /// placement, life, scale and score all come from Reset.
        /// </summary>
        public Gyro(RailGunCharlie rgc, Types type)
            : base(rgc)
        {
            this.Type = type;
            this.rnd = new Random(Environment.TickCount);
        }

        public override void UpdateGameEntity(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Once life is below zero the gyro is disabled and hidden but still reaches
            // base.UpdateGameEntity; a life of exactly zero counts as alive on this test.
            if (life < 0)
            {
                Enabled = false;
                Visible = false;
            }
            else
            {
                // Multiplying by elapsed seconds keeps the spin at 6 radians per second whatever
                // the frame rate.
                Orientation.Y -= 6 * elapsedTime;
                // The two waves run at 1.0 and 0.8 radians per second from the random wavePhase
                // set in Reset, so gyros on the same level drift out of step with each other.
                float waveY = (float)System.Math.Sin(wavePhase + gameTime.TotalGameTime.TotalSeconds * 1.0);
                float waveX = (float)System.Math.Cos(wavePhase + gameTime.TotalGameTime.TotalSeconds * 0.8);

                // Position is not integrated: every frame it is set to the player's PositionXY
                // plus an offset of at most ±0.025 in X and ±0.1 in Y, and acceleration is zeroed
                // so nothing builds up between frames.
                this.PositionXY = this.RGC.PlayerRailGun.PositionXY + new Vector2(waveX * 0.025f, waveY * 0.1f);
                this.PositionXYAcceleration = Vector2.Zero;
                // Altitude swings between 300 and 700 in step with waveY.
                this.Altitude = 500 + 200 * waveY;
                // Placement is recomputed before the bounding sphere is rebuilt at
                // AbsolutePosition, so the hit tests below use this frame's position and the
                // radius set in Reset.
                TranslatePositionXY();
                CalculateOrientationToPlanet();
                CalculateAbsolutePosition();
                BoundingSphere = new BoundingSphere(AbsolutePosition, BoundingSphereRadius);

                if (DistanceToPlayer < RGC.VisualDistance)
                {
                    // The shadow orientation is computed while Scale is temporarily 3 on every
                    // axis, and the saved scale is then put back so drawing keeps the size set by
                    // Reset.
                    Vector3 scale = Scale;
                    Scale = Vector3.One * 3.0f;
                    CalculateSurfaceOrientationToPlanet();
                    Scale = scale;
                    AddShadow(SurfaceOrientationToPlanet);
                }

                this.FireDelay -= gameTime.ElapsedGameTime.TotalSeconds;
                // The timer resets whether or not a bolt is fired. rnd.Next(2) is 0 or 1, so at
                // LevelDifficulty 1.0 the next delay is 0.5 or 1.0 seconds.
                if (this.FireDelay < 0)
                {
                    if (DistanceToPlayer < RGC.VisualDistance)
                        RGC.NoxinLaserBoltRenderer.SpawnLaserBolt(AbsolutePosition - AssociatedPlanetoid.Position, RGC.PlayerRailGun.AbsolutePosition - AssociatedPlanetoid.Position);
                    FireDelay  = 0.5 + (double)(rnd.Next(2)) * (1.5 - RGC.LevelManager.LevelDifficulty);
                }

                // Only enabled bolts that have not yet hit anything are tested, and each hit sets
                // HasCollided, so a bolt cannot cost life twice.
                foreach (LaserBolt lb in RGC.PlayerRailGun.LaserBolts)
                {
                    if (lb.Enabled && !lb.HasCollided)
                    {
                        if (BoundingSphere.Contains(lb.AbsolutePosition) == ContainmentType.Contains)
                        {
                            // Each bolt removes one life. A kill needs Life to reach zero or
                            // below, so a gyro reset with Life 4 dies on its fourth hit.
                            Life -= 1;
                            if (Life > 0)
                            {
                                lb.HasCollided = true;
                                this.FlakHit(lb);
                            }
                            else
                            {
                                RGC.ScoreManager.AddDifficultyAdjustedScore(this.Score);
                                lb.HasCollided = true;
                                this.Kaboom(lb);
                                Enabled = false;
                                Visible = false;
                                // Returning here skips the plasma check and base.UpdateGameEntity
                                // for the destroyed gyro.
                                return;
                            }
                        }
                    }
                }

                // This test checks whether the gyro's centre lies inside a plasma sphere, the
                // reverse of the bolt test. Each containing sphere removes 50 life per update, and
                // a kill needs Life below zero.
                if (RGC.SmartBombRenderer.StuffToDraw)
                {
                    foreach (PlasmaSphereEntity ps in RGC.SmartBombRenderer.PlasmaSpheres)
                    {
                        if (ps.BoundingSphere.Contains(this.AbsolutePosition) == ContainmentType.Contains)
                        {
                            this.Life -= 50;
                            if (this.Life < 0)
                            {
                                RGC.ScoreManager.AddDifficultyAdjustedScore(this.Score);
                                // The gyro passes itself as the source, so its kill sparks start
                                // at its own position.
                                this.Kaboom(this);
                                Enabled = false;
                                Visible = false;
                                return;
                            }
                        }
                    }
                }
            }
            base.UpdateGameEntity(gameTime);
        }


        /// <summary>
        /// Two clouds are spawned at the bolt position with a shared random scale of 10 to 15, the
        /// second at three quarters of that scale.
        /// </summary>
        void FlakHit(Entity.LaserBolt lb)
        {

            float scale = (float)(10.0f + RGC.Rnd.NextDouble() * 5.0f);
            RGC.ExplosionRenderer.SpawnCloudExplosionbyIndex(lb.Position, new Vector4(0.0f, 0.5f, 0.1f, 1.0f), 0.25f, scale, 1);
            RGC.ExplosionRenderer.SpawnCloudExplosionbyIndex(lb.Position, new Vector4(0.8f, 1.0f, 0.1f, 1.0f), 0.25f, scale*0.75f, 1);
            // Next(3) returns 0, 1 or 2, so the larger sky-coloured burst and the sound happen on
            // about one hit in three.
            if (RGC.Rnd.Next(3) == 1)
            {
                Vector3 pos = lb.Position;
                // With the 350 radius from Reset, jitter is 87.5, so each axis is offset by a
                // random amount between -87.5 and +87.5.
                float jitter = this.BoundingSphere.Radius * 0.25f;
                pos.X += ((float)RGC.Rnd.NextDouble() * (jitter + jitter) - jitter);
                pos.Y += ((float)RGC.Rnd.NextDouble() * (jitter + jitter) - jitter);
                pos.Z += ((float)RGC.Rnd.NextDouble() * (jitter + jitter) - jitter);
                RGC.Rnd.NextDouble();

                RGC.ExplosionRenderer.SpawnCloudExplosionbyIndexAndScale(pos, RGC.Planet.SkyColourVivid, 0.5, 40.0f, 8, 50.0f);
                RGC.SoundManager.PlayCue("flak_hit");
            }
        }

        /// <summary>
        /// source only supplies the spark origin, and can be the gyro itself. It spawns 24 to 47
        /// sparks, each disk burst has a 1-in-4 chance, and cloud colours are tinted by the
        /// planet's sky colour.
        /// </summary>
        void Kaboom(GameEntity source)
        {
            Vector3 pos = AbsolutePosition - AssociatedPlanetoid.Position;
            int i;
            for(i = 24 + RGC.Rnd.Next(24); i > 0; i--)
            {
                RGC.NoxinThrustSpriteRenderer.SpawnThrustSpriteAttenuateAcceleration(source.AbsolutePosition - RGC.Planet.Position, 10.0f);
            }
            // greyLevel lies between 0.2 and 0.7; at 0.5 the second cloud uses 0.2 before the
            // sky-colour tint is applied.
            float greyLevel = 0.2f + (float)RGC.Rnd.NextDouble() * 0.5f;
            if (RGC.Rnd.Next(4) == 1)
                RGC.ExplosionRenderer.SpawnDiskExplosion(pos, 30.0f);
            if (RGC.Rnd.Next(4) == 1)
                RGC.ExplosionRenderer.SpawnDiskExplosion(pos, 30.0f);

            RGC.ExplosionRenderer.SpawnCloudExplosion(pos, new Vector4(greyLevel, greyLevel, greyLevel, 1.0f) * RGC.Planet.SkyColourVivid, 3.0, 30.0f);
            RGC.ExplosionRenderer.SpawnCloudExplosion(pos, new Vector4(greyLevel * 0.4f, greyLevel * 0.4f, greyLevel * 0.4f, 1.0f) * RGC.Planet.SkyColourVivid, 3.0, 25.0f);
            RGC.ExplosionRenderer.SpawnCloudExplosionbyIndex(pos, new Vector4(1f, 1f, greyLevel, 1.0f) * RGC.Planet.SkyColourVivid, 1.0, 20.0f, 8);
            // The choice of cue uses the gyro's own generator rather than the game's shared one.
            if (rnd.Next(2) == 1)
                RGC.SoundManager.PlayCue("Large Explosion");
            else
                RGC.SoundManager.PlayCue("Medium Explosion");
        }

        /// <summary>
        /// Reset makes the gyro live again on the given planetoid, at scale 50, with a fresh wave
        /// phase, a bounding radius of 350 and a score of 500.
        /// </summary>
        public void Reset(Planetoid planet)
        {
            Enabled = true;
            Visible = true;
            PositionXY = Vector2.Zero;
            Orientation = Vector3.Zero;

            AssociatedPlanetoid = planet;
            Scale = Vector3.One * 50.0f;
            wavePhase = RGC.Rnd.NextDouble() * MathHelper.TwoPi;
            // Life is eight times the level difficulty, truncated: a difficulty of 1.0 gives 8,
            // and 0.55 gives 4.
            Life =  (int)(8.0f * RGC.LevelManager.LevelDifficulty);
           
            BoundingSphereRadius = 350.0f;
        
            Score = 500;
        }
        public override void DrawGameEntity(GameTime gameTime)
        {
            // The body is drawn opaque with depth writes on, so the wings and later geometry sort
            // against it.
            RGC.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            RGC.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            RGC.GraphicsDevice.RenderState.DepthBufferEnable = true;
            Render.DrawBumpModelParameterised(RGC, GyroModel, OrientationToPlanet, Position, Vector2.Zero, Vector2.Zero, new Vector4(0.1f, 0.1f, 0.1f, 1.0f), Vector4.One, Vector3.Zero, 1.0f, 4.0f, 32.0f);
            float rot = 0.0f;
            // Six wings are placed 60 degrees (Pi/3) apart around the body's Y axis.
            for (int i = 0; i < 6; i++)
            {
                // The wing angle grows by elapsed time multiplied by sin(time), so the shared spin
                // speeds up, slows down and reverses as the game clock runs.
                Render.DrawModel(RGC, WingModel, Matrix.CreateRotationY(rot + (float)gameTime.TotalGameTime.TotalSeconds * (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds)) * OrientationToPlanet, Position);
                rot += (MathHelper.Pi / 3.0f);
            }
            base.DrawGameEntity(gameTime);
        }
 
    }
}
