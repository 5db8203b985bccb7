/*
 * ThrustSprite is a short-lived billboard particle that moves relative to a planetoid. It stays
 * inactive until Spawn gives it a position, a random velocity and a lifespan and switches it on.
 * Each update moves it, pulls it toward the planet centre, shrinks it as its life runs down, and
 * disables it once its life drops below zero. Hitting the surface ends its life and spawns a cloud
 * explosion.
 */
using System;
using Microsoft.Xna.Framework;

namespace Labs.Games.RGC.Entity
{
    public class ThrustSprite : GameEntity
    {
        public double Life { get; set; }
        private double startLife;
        private float scaleAttenuation;

        private Vector3 direction;

        public ThrustSprite(RailGunCharlie rgc) : base(rgc)
        {
            Enabled = false;
            Visible = false;
        }

        public void Spawn (Vector3 position, double lifespan, Labs.Games.RGC.Components.Planetoid assocPlanet, float scaleAttenuation)
        {
            AssociatedPlanetoid = assocPlanet;
            Position = position;
            // Each component is the difference of two draws in [0, 100), so it lies in (-100,
            // 100).
            Acceleration = new Vector3((float)(RGC.Rnd.NextDouble() *100.0 - RGC.Rnd.NextDouble() * 100.0),
                (float)(RGC.Rnd.NextDouble() * 100.0 - RGC.Rnd.NextDouble() * 100.0),
                (float)(RGC.Rnd.NextDouble() * 100.0 - RGC.Rnd.NextDouble() * 100.0));
            Life = lifespan;
            startLife = lifespan;
            Enabled = true;
            Visible = true;
            this.scaleAttenuation = scaleAttenuation;
            // Position is relative to the planet centre, so the negated position points inward. A
            // sprite spawned at the centre keeps a zero direction and feels no pull.
            direction = Vector3.Negate(Position);
            if (direction != Vector3.Zero) direction.Normalize();
        }

        public override void UpdateGameEntity(GameTime gameTime)
        {
            float timeDifference = (float)(gameTime.ElapsedGameTime.TotalSeconds);
            Position = Vector3.Add(Position, Acceleration * timeDifference);

            // The scale is the remaining fraction of life times scaleAttenuation times a wobble
            // between 0.75 and 1.25. For example, at half life with attenuation 2 the base scale
            // is 1. The billboard faces the camera at the sprite's absolute position.
            OrientationToPlanet = Matrix.CreateScale(Vector3.One * (float)(Life / startLife) * scaleAttenuation * (1 + (float)Math.Sin(gameTime.TotalGameTime.TotalMilliseconds)/4)) * Matrix.CreateBillboard(Position + AssociatedPlanetoid.Position, RGC.CameraProcessor.CameraPosition, RGC.CameraProcessor.CameraUpVector, Vector3.Forward);
            BoundingSphere = new BoundingSphere(Position, 20);

            AbsolutePosition = Position + AssociatedPlanetoid.Position;
            // The inward pull grows with the square of scaleAttenuation: 50 units per second
            // squared at 0 and 550 at 1.
            Acceleration += direction * (50 + 500 * scaleAttenuation * scaleAttenuation)* timeDifference;
            if (Position.Length() < AssociatedPlanetoid.Radius)
            {
                // Setting Life to zero lets the subtraction below push it negative, so the sprite
                // switches off in the same frame whenever some time has passed.
                Life = 0;
                RGC.ExplosionRenderer.SpawnCloudExplosion(Position, new Vector4(0.7f, 1.0f, 0.0f, 1.0f), 0.5, 4);
            }

            Life -= timeDifference;
            if (Life < 0)
            {
                Enabled = false;
                Visible = false;
            }
        }
    }
}
