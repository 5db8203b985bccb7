/*
 * RockPillar is a scenery pillar that sits on a planetoid. Initialise takes its surface position,
 * yaw and stretched scale from a Random seeded with the given value, so the same seed gives the
 * same pillar. Each update rebuilds the world matrix from the planetoid's current position and
 * rotation, so the pillar moves with the surface.
 */
using System;
using Microsoft.Xna.Framework;

namespace Labs.Games.RGC.Entity.Scenary
{
    public class RockPillar :  GameEntity
    {
        private Random rnd;
        private float generalScale;

        public RockPillar(RailGunCharlie rgc, int seed, Labs.Games.RGC.Components.Planetoid assocPlanet)
            : base(rgc)
        {
            Initialise(seed, assocPlanet);
        }

        public void Initialise(int seed, Labs.Games.RGC.Components.Planetoid assocPlanet)
        {
            AssociatedPlanetoid = assocPlanet;
            rnd = new Random(seed);
            // Both surface coordinates fall in [0, 1) before TranslatePositionXY turns them into a
            // placement on the planetoid.
            PositionXY = new Vector2((float)rnd.NextDouble(), (float)rnd.NextDouble());
            Orientation = new Vector3(0, (float)(MathHelper.TwoPi * rnd.NextDouble()), 0);
            TranslatePositionXY();
            // An integer base size from 10 to 29.
            generalScale = (float)(rnd.Next(20) + 10);
            // X and Z get 0.25 to 1.25 times the base size, and Y gets 0.5 to 3.5 times it. With a
            // base of 20, the height falls between 10 and 70.
            Scale = new Vector3(generalScale * (0.25f + (float)(rnd.NextDouble() / 1d))
                                , generalScale * (0.5f + (float)(rnd.NextDouble() * 3d))
                                , generalScale * (0.25f + (float)(rnd.NextDouble() / 1d)));
            // This gives a radar sprite scale from 0.25 to 0.725.
            RadarSpriteScale = (generalScale) / 40f;
            // A negative altitude puts the pillar's origin 50 units inside the planetoid radius.
            Altitude = -50.0f;
            AltitudeAccel = 0.0f;
        }

        public override void UpdateGameEntity(GameTime gameTime)
        {
            Position = AssociatedPlanetoid.Position;
            // The matrix scales the pillar and turns it about its own axis, lifts it to radius
            // plus altitude along Y, tilts it by the surface latitude about Z, and spins it by the
            // planet's rotation plus longitude about Y. Last, it moves the result to the planet
            // centre.
            OrientationToPlanet = Matrix.CreateScale(Scale) * Matrix.CreateFromYawPitchRoll(Orientation.Y, Orientation.X, Orientation.Z) *
                                    Matrix.CreateTranslation(0, (AssociatedPlanetoid.Radius + Altitude), 0) * Matrix.CreateRotationZ(PlanetPosOrientation.Y) *
                                    Matrix.CreateRotationY(AssociatedPlanetoid.Rotation + PlanetPosOrientation.X)*
                                    Matrix.CreateTranslation(Position);
            CalculateAbsolutePosition();

            // The collision radius is ten times the base size, from 100 to 290.
            BoundingSphere = new BoundingSphere(AbsolutePosition, generalScale * 10);
        }
    }
}
