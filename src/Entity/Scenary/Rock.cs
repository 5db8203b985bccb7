/*
 * Places a rock around a planetoid from a seed, so the same seed rebuilds the same rock. On a
 * mutant planetoid it floats and spins; otherwise it sits just below the surface radius. Each
 * update rebuilds its world matrix from scale, spin, altitude and position on the planet.
 */
using System;
using Microsoft.Xna.Framework;
using Labs.Games.RGC.Components;

namespace Labs.Games.RGC.Entity.Scenary
{
    public class Rock : GameEntity
    {

        public Vector3 OrientationIncrement { get; set; }

        private Random rnd;

        public Rock(RailGunCharlie rgc, int seed, Planetoid assocPlanet) : base(rgc)
        {
            // All random values come from the seed, and they are drawn in a fixed order, so
            // changing that order changes every rock.
            Initialise(seed, assocPlanet);
        }
             


        public void Initialise(int seed, Planetoid assocPlanet)
        {
            AssociatedPlanetoid = assocPlanet;
            Altitude = 0;

            rnd = new Random(seed);
            Orientation = new Vector3((float)(Math.PI*2 * rnd.NextDouble()), (float)(Math.PI*2 * rnd.NextDouble()), (float)(Math.PI*2 * rnd.NextDouble()));
            OrientationIncrement = Vector3.Zero;
            PositionXY = new Vector2((float)rnd.NextDouble(), (float)rnd.NextDouble());
            TranslatePositionXY();
            
            // Gives a base size from 0.25 to 10.25, and each axis then adds a further 0 to 2.
            float scalefactor = 0.25f+ (float)rnd.NextDouble() * 10f;
            if (AssociatedPlanetoid.RenderMode != Planetoid.RenderModes.mutant)
            {
                Altitude = AssociatedPlanetoid.Radius-20;
                Scale = new Vector3(scalefactor + (float)(rnd.NextDouble() * 2), scalefactor + (float)(rnd.NextDouble() * 2), scalefactor + (float)(rnd.NextDouble() * 2));

                if (rnd.Next(5) == 1 && Scale.Length() > 1)
                {
                    // Large Rock Pillar
                    for (int i = rnd.Next(2); i > 0; i--)
                    {
                        Scale = Scale * Scale;
                    }
                }

            }
            else
            {
                // Draws altitudes from 0.75R to 1.75R until one is nonzero and not inside (R,
                // R+1000); for R = 1000 only 750 to 1000 passes.
                while (Altitude == 0 || (Altitude < AssociatedPlanetoid.Radius + 1000 && Altitude > AssociatedPlanetoid.Radius))
                    Altitude = AssociatedPlanetoid.Radius * 0.75f + (AssociatedPlanetoid.Radius * (float)rnd.NextDouble());
                

                scalefactor = 50 + (float)rnd.NextDouble() * 300f;
                Scale = new Vector3(scalefactor * ((float)(rnd.NextDouble() * 1)), scalefactor * ((float)(rnd.NextDouble() * 1)), scalefactor * ((float)(rnd.NextDouble() * 1)));
                // The difference of two random vectors gives each axis a spin rate between -1 and
                // 1 radians per second.
                OrientationIncrement = new Vector3((float)rnd.NextDouble(), (float)rnd.NextDouble(), (float)rnd.NextDouble()) - new Vector3((float)rnd.NextDouble(), (float)rnd.NextDouble(), (float)rnd.NextDouble());
            }
            AltitudeAccel = 0f;
        }


        public override void UpdateGameEntity(GameTime gameTime)
        {
            this.Position = this.AssociatedPlanetoid.Position;
            Orientation = Orientation + (OrientationIncrement * (float)gameTime.ElapsedGameTime.TotalSeconds);

            // Order matters: scale, spin, lift to altitude, tilt about Z, turn with the planet's
            // rotation about Y, then move to the planet's centre.
            this.OrientationToPlanet =  Matrix.CreateScale(this.Scale) * Matrix.CreateFromYawPitchRoll(Orientation.Y, Orientation.X, Orientation.Z) *
                Matrix.CreateTranslation(0, this.Altitude, 0)*
                Matrix.CreateRotationZ(this.PlanetPosOrientation.Y) *
                Matrix.CreateRotationY(AssociatedPlanetoid.Rotation + this.PlanetPosOrientation.X) * Matrix.CreateTranslation(this.Position);

            CalculateAbsolutePosition();

        }

    }
}
