/*
 * Runs a pooled laser bolt that moves relative to its planetoid. It sets off explosions when it
 * reaches the surface and switches itself off once its life runs out or it has collided. Spawn
 * reactivates a bolt, and UpdateGameEntity advances and retires it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Labs.Games.RGC.Components;


namespace Labs.Games.RGC.Entity
{
    public class LaserBolt : GameEntity 
    {
        

        public double Life { get; set; }

        private double spawnLifespan;

        public bool HasCollided { get; set; }

        public LaserBolt(RailGunCharlie rgc) : base(rgc)
        {
            // Bolts start inactive and only become active through Spawn, so one instance can be
            // reused.
            Enabled = false; Visible = false;
        }


        public void Spawn(Vector3 position, Vector3 acceleration, double lifespan, Planetoid assocPlanet)
        {
            
            AssociatedPlanetoid = assocPlanet;
            Position = position;
            Acceleration = acceleration;
            Life = lifespan;
            this.spawnLifespan = lifespan;
            Enabled = true;
            Visible = true;
            // Position is relative to the planetoid, so the world position adds the planet's
            // centre.
            AbsolutePosition = position + assocPlanet.Position;


        }

        public override void UpdateGameEntity(GameTime gameTime)
        {
            float elapsedTime =(float)gameTime.ElapsedGameTime.TotalSeconds;
            // Acceleration is applied directly as a velocity: units per second times elapsed
            // seconds.
            Position = Position + (Acceleration * elapsedTime);

            AbsolutePosition = Position + AssociatedPlanetoid.Position;
            // The scale pulses between 3.5 and 4.5 (4 plus half a sine), and the quad is turned to
            // face the camera.
            OrientationToPlanet = 
                Matrix.CreateScale(4+(float)Math.Sin(gameTime.TotalGameTime.TotalMilliseconds)/2f) * 
                Matrix.CreateBillboard(Position+AssociatedPlanetoid.Position,RGC.CameraProcessor.CameraPosition, RGC.CameraProcessor.CameraUpVector, Vector3.Forward);

            if (Position.Length()<AssociatedPlanetoid.Radius  && AssociatedPlanetoid.RenderMode != Planetoid.RenderModes.mutant)
            {
    
                this.RGC.SoundManager.PlayCue("Small Explosion");
                // About one hit in ten gives a column explosion, and a quarter of those also add a
                // torus; the rest give a cloud in the sky colour.
                if (RGC.Rnd.Next(10) == 1)
                {
                    RGC.ExplosionRenderer.SpawnColumnExplosion(Position);
                    if (RGC.Rnd.Next(4) == 1)
                    {
                        RGC.ExplosionRenderer.SpawnTorusExplosion(Position);
                    }
                }
                else
                {
                    RGC.ExplosionRenderer.SpawnCloudExplosion(this.Position, RGC.Planet.SkyColourVivid, 0.25, 10+RGC.Rnd.Next(5));
                }
                    // Zeroing life here lets the check below, after the frame's decrement, retire
                    // the bolt in the same update.
                    Life = 0;
            }

            Life -= elapsedTime;
            if (this.HasCollided || Life <= 0)
            {
                // The flag is cleared so that a respawned bolt does not die at once.
                this.HasCollided = false;
                Life = 0;
                Enabled = false;
                Visible = false;
            }

        }




    }
}
