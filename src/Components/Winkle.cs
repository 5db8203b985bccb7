using System;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

using Labs.Games.RGC.Entity;
using Labs.Games.RGC.Helper;
using Labs.Games.RGC.Entity.WeaponEffects;


namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// A simple game entity that the player must "shoot" to advance to next level, & which may hurt the player and other game entities
    /// </summary>
    public class Winkle : GameEntity
    {
       

        /// <summary>
        /// Gets or sets the IsTargetingPlayer flag
        /// </summary>
        public bool IsTargetingPlayer
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the passive target
        /// </summary>
        public GameEntity PassiveTarget
        {
            get;
            set;
        }

        private double angleToTarget = 0;
        private float speed = 0;
        float lastTargetLength = 0;
        double fireDelay = 0.0f;
        double wavePhase = 0;

        /// <summary>
        /// Gets or sets life left
        /// </summary>
        public int Life
        {
            get;
            set;
        }

       

        public Winkle(RailGunCharlie rgc)
            : base(rgc)
        {

        }

        /// <summary>
        /// Method for updating the winkle's Position, Orientation and Altitude
        /// </summary>
        /// <param name="gameTime"></param>
        public override void UpdateGameEntity(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // assign player target if close enough
            if (this.DistanceToPlayer < this.RGC.VisualDistance * 2.0f)
                IsTargetingPlayer = true;
            else
                IsTargetingPlayer = false;

            GameEntity target = this.RGC.PlayerRailGun.RailGunGameEntity;

            // player target not close, we assing the final destination to passiveTarget
            if (!IsTargetingPlayer && this.PassiveTarget != null)
                target = this.PassiveTarget;

            // adjust flying direction on the ground
            if (Altitude < 5.0f)
                AdjustFlyingDirection(target, elapsedTime);


            //we update the ox and oy positions
            Vector2 velocity = Vector2.Transform(new Vector2(speed, 0),
                Matrix.CreateRotationZ(Orientation.Y));


            // The Y axis is scaled by -4, so movement along Y is flipped in sign and four times
            // faster than along X.
            PositionXYAcceleration = velocity * new Vector2(1.0f, -4.0f) * elapsedTime;
            float wave = (float)Math.Sin(wavePhase + gameTime.TotalGameTime.TotalSeconds * 10);

            //we put acceleration onto the altitude
            Altitude += AltitudeAccel;
            // Gravity here is 20 units per second squared. On landing, the code below reflects the
            // vertical speed at half strength, so each bounce loses energy.
            AltitudeAccel -= 20 * elapsedTime;

            //if  the winkle must not be "inside" the ground
            if (Altitude < 1.0f)
            {
                Altitude = 1.0f;
                if (AltitudeAccel < 0)
                    AltitudeAccel = -AltitudeAccel * 0.5f;
            }

            //we change the scale just for a funky snake-like movement
            Scale = Vector3.One * (0.5f + wave * 0.05f);


            // last, if we are very near the ground, we put a slight boost
            if (Altitude < 5 && this.RGC.Rnd.Next(30) == 1)
            {
                AltitudeAccel = 5 + this.RGC.Rnd.Next(5);
            }

            MovePositionXY(elapsedTime);
            TranslatePositionXY();

            CalculateOrientationToPlanet();
            CalculateAbsolutePosition();

            BoundingSphere = new BoundingSphere(AbsolutePosition, 200f);
            

           // This flag is cleared every frame and then set again only by collisions with beetles
           // or bombers found below.
           ReverseXYAcceleration = false;
            
            // check collisions
            //first check if I'm hit by laser bolts
            foreach (LaserBolt lb in this.RGC.PlayerRailGun.LaserBolts)
            {
                if (lb.Enabled)
                    //note that we are computing AbsolutePosition
                    if (this.BoundingSphere.Contains(lb.AbsolutePosition) == ContainmentType.Contains)
                {
                    Life -= 1;
                    lb.HasCollided = true;
                    this.RGC.SoundManager.PlayCue("flak_hit");
                    
                }
            }
            //check for collisions with other Winkles so they don't stack upon each other
            foreach (GameEntity winkle in this.RGC.WinkleRenderer.EnabledWinkles)
            {
                // Hitting another Winkle stops the drift, so Winkles do not pile onto one another.
                if (winkle != this && winkle.Enabled)
                {
                    if (GameEntityStandard.ImperviousAdjustment(this, winkle))
                    {
                        PositionXYAcceleration = Vector2.Zero;
                        
                    }
                }

            }

            //and then we check for collision onto enemy type Beetles
            foreach (GameEntity beetle in this.RGC.BeetleRenderer.Beetles)
            {
                if (beetle != this && beetle.Enabled)
                {
                    if (GameEntityStandard.ImperviousAdjustment(this, beetle, false))
                    {
                        this.ReverseXYAcceleration = true;
                    }
                }
            }

            //we check for collisions onto Bombers
            foreach (GameEntity bomber in this.RGC.BomberRenderer.EnabledGameEntities)
            {
                if (bomber != this && bomber.Enabled)
                {
                    if (GameEntityStandard.ImperviousAdjustment(this,bomber,false))
                    {
                        this.ReverseXYAcceleration = true;
                    }
                }
            }

            //and onto rocks
            foreach (GameEntity rock in this.RGC.RockPillarRenderer.VisibleRocks)
            {
                if (rock!=this && rock.Enabled)
                {
                    if (GameEntityStandard.ImperviousAdjustment(this, rock,false))
                    {
                      
                        PositionXYAcceleration = Vector2.Zero;
                    }
                }
            }
            //check for smart bomb explosions
            if (this.RGC.SmartBombRenderer.StuffToDraw)
            {
                foreach (PlasmaSphereEntity plasmaSphere in this.RGC.SmartBombRenderer.PlasmaSpheres)
                {
                    if (plasmaSphere.BoundingSphere.Contains(AbsolutePosition) == ContainmentType.Contains)
                    {
                        Life -= 50;
                    }
                }
            }
            // Checking Enabled means a death is handled only once, even if several hits land in
            // the same frame.
            if (Life <= 0 && Enabled)
            {
                Kaboom(this);
                Enabled = false;
                Visible = false;
            }

            base.UpdateGameEntity(gameTime);
        }

        /// <summary>
        /// A simple explosion to account for the Winkle's demise
        /// </summary>
        /// <param name="source"></param>
        private void Kaboom(GameEntity source)
        {
           
            this.RGC.ScoreManager.AddDifficultyAdjustedScore(this.Score);

            if (this.RGC.Rnd.Next(5) == 2)
            {
                this.RGC.SoundManager.PlayCue("AlienScream1");
            }

            //just some white/blueish ash flying when shooting the Winkle
            int ashCount = 8 + this.RGC.Rnd.Next(8);
            // The effect position is relative to the planet centre.
            Vector3 effectLocation = source.AbsolutePosition - this.RGC.Planet.Position;
            for (int i = 0; i < ashCount; ++i)
            {
                this.RGC.NoxinThrustSpriteRenderer.SpawnThrustSpriteAttenuateAcceleration(effectLocation, 10f);
            }

            //add a little expanding translucent smoke and an orange background tint glow
            float greyLevel = 0.2f + (float)this.RGC.Rnd.NextDouble() * 0.5f;
            this.RGC.ExplosionRenderer.SpawnCloudExplosion(effectLocation, new Vector4(greyLevel, greyLevel, greyLevel, 1f) * this.RGC.Planet.SkyColourVivid, 3.0, 16);
            this.RGC.ExplosionRenderer.SpawnCloudExplosion(effectLocation, new Vector4(greyLevel * 0.4f, greyLevel * 0.4f, greyLevel * 0.4f, 1f) * this.RGC.Planet.SkyColourVivid, 3.0, 14);
            this.RGC.ExplosionRenderer.SpawnCloudExplosionbyIndex(effectLocation, new Vector4(1f, 1f, greyLevel, 1f) * this.RGC.Planet.SkyColourVivid, 1.0, 8, 8);

        }

        /// <summary>
        /// Main body of the "AI" for the Winkle. Basically the heading of the Winkle is determined -
        /// the only movement the winkle can do is to turn and increase/decrease its velocity, this
        /// vastly simplifies the code involved because for instance there is no need to calculate altitude
        /// </summary>
        /// <param name="target"></param>
        /// <param name="timeFraction"></param>
        private void AdjustFlyingDirection(GameEntity target, float timeFraction)
        {
            // we assume target position is near our position
            angleToTarget = MathHelper.TwoPi - VectorMath.GetOrientation(PositionXY.X, PositionXY.Y, target.PositionXY.X, target.PositionXY.Y);

            //we are now turning on the N.S axis
            if (IsTargetingPlayer)
                Orientation += this.TurnTowardsTarget(target, timeFraction, 0.5f);
            else
                Orientation += this.TurnTowardsTarget(target, timeFraction, 2.0f);

            //and we adjust the acceleration on the E-W axis using the distance to the target
            float d = Vector2.Distance(PositionXY * 1000, target.PositionXY * 1000);

            // d is measured after scaling by 1000, so 10 corresponds to 0.01 in PositionXY units.
            // Speed rises at 0.1 per second up to 0.5 and falls at 0.2 per second down to 0.
            if (d > 10) //if we are far away we go near it-> so increase speed
            {
                speed += 0.1f * timeFraction;
                if (speed > 0.5f)
                    speed = 0.5f;
            }
            else // we almost have the target, so we decrease speed
            {
                speed -= 0.2f * timeFraction;
                if (speed < 0.0f)
                    speed = 0.0f;
            }

            lastTargetLength = d;
        }

        /// <summary>
        /// Rotate on the N/S axis to face the target's position
        /// </summary>
        /// <param name="target"></param>
        /// <param name="timeFraction"></param>
        /// <param name="turningSpeedFactor"></param>
        /// <returns></returns>
        private Vector3 TurnTowardsTarget(GameEntity target, float timeFraction, float turningSpeedFactor)
        {
            Vector3 turnRate = Vector3.Zero;
            float initialRotationAngle = Orientation.Y;

            // These two checks unwrap the current heading by 2π so the turn goes the shorter way
            // round. For example, turning from 6.0 to 0.2 rad becomes -0.28 to 0.2, which is about
            // +0.48 rad rather than -5.8.
            if (angleToTarget < Orientation.Y && Orientation.Y - angleToTarget > MathHelper.Pi)
                initialRotationAngle -= MathHelper.TwoPi;

            if (angleToTarget > Orientation.Y && angleToTarget - Orientation.Y > MathHelper.Pi)
                initialRotationAngle += MathHelper.TwoPi;

            // A smaller factor turns faster. Chasing the player uses 0.5, which is four times
            // quicker than the 2.0 used for the passive target.
            turnRate.Y += ((float)angleToTarget - initialRotationAngle) / turningSpeedFactor * timeFraction;

            return turnRate;
        }

        /// <summary>
        /// Method for reseting the Winkle
        /// </summary>
        public void Reset(Vector2 positionXY, Planetoid planet, GameEntity passiveTarget)
        {
            Enabled = true;
            Visible = true;
            PositionXY = positionXY;
            Orientation = Vector3.Zero;
            AssociatedPlanetoid = planet;
            // This scale lasts only until the first update, which replaces it with a value of
            // about 0.5.
            this.Scale = Vector3.One * 10;
            wavePhase = this.RGC.Rnd.NextDouble() * MathHelper.TwoPi;
            this.PassiveTarget = passiveTarget;
            Score = 150;
            // With one point of life, any single laser bolt kills the Winkle. A smart bomb removes
            // 50.
            Life = 1;
        }

    }
}
