using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Labs.Games.RGC.Components;
using Labs.Games.RGC.Helper;

namespace Labs.Games.RGC.Entity.Particles
{
    /// <summary>
    /// A disk, column or torus of an explosion: a model standing upright on the planet at its
    /// point, turning slowly about the planet's normal there while it stretches from its start
    /// scale to its end scale and fades.
    /// </summary>
    public class ShapeParticle : Particle
    {
        /* ------------------------------------------------- */
        #region Member Variables
        private Vector3 startScale;
        private Vector3 endScale;
        private float spin;
        #endregion
        /* ------------------------------------------------- */
        #region Initialisation
        public ShapeParticle(RailGunCharlie rgc)
            : base(rgc)
        {
        }

        public void Spawn(Vector3 position, Vector4 colour, double life, Vector3 startScale, Vector3 endScale, Model model, Planetoid planet)
        {
            this.startScale = startScale;
            this.endScale = endScale;
            this.spin = (float)RGC.Rnd.NextDouble() * MathHelper.TwoPi;
            Spawn(position, colour, life, model, null, planet);
        }
        #endregion
        /* ------------------------------------------------- */
        #region Placement
        protected override void Place(float elapsedSeconds)
        {
            spin += elapsedSeconds;
            Scale = Vector3.Lerp(startScale, endScale, Age);

            // Up the planet's normal to the point, then turned to the point's latitude and
            // longitude, as entities are placed from their PositionXY.
            Vector3 ppo = GameEntityStandard.GetPlanetPosOrientationFromPosition(Position);
            OrientationToPlanet = Matrix.CreateScale(Scale) * Matrix.CreateRotationY(spin) *
                Matrix.CreateTranslation(0f, Position.Length(), 0f) *
                Matrix.CreateRotationZ(ppo.Y) *
                Matrix.CreateRotationY(ppo.X) *
                Matrix.CreateTranslation(AssociatedPlanetoid.Position);
            AbsolutePosition = Position + AssociatedPlanetoid.Position;
        }
        #endregion
    }
}
