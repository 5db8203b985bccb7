using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Labs.Games.RGC.Components;

namespace Labs.Games.RGC.Entity.Particles
{
    /// <summary>
    /// A puff of an explosion cloud: a billboard that drifts from its origin, grows from its
    /// start scale to its end scale and fades. An anchored puff keeps its drift about an entity
    /// (a smart bomb's plasma sphere, a pod at a warp gate) while that entity lives.
    /// </summary>
    public class CloudParticle : Particle
    {
        /* ------------------------------------------------- */
        #region Member Variables
        private Vector3 origin;
        private Vector3 offset;
        private Vector3 velocity;
        private float startScale;
        private float endScale;
        private GameEntity anchor;
        #endregion
        /* ------------------------------------------------- */
        #region Initialisation
        public CloudParticle(RailGunCharlie rgc)
            : base(rgc)
        {
        }

        /// <summary>
        /// Starts a puff at a planet-relative origin, or about the anchor when there is one,
        /// drifting at velocity (world units per second).
        /// </summary>
        public void Spawn(Vector3 origin, Vector3 velocity, Vector4 colour, double life, float startScale, float endScale, Model model, Texture2D frame, GameEntity anchor, Planetoid planet)
        {
            this.origin = origin;
            this.offset = Vector3.Zero;
            this.velocity = velocity;
            this.startScale = startScale;
            this.endScale = endScale;
            this.anchor = anchor;
            Spawn(origin, colour, life, model, frame, planet);
        }
        #endregion
        /* ------------------------------------------------- */
        #region Placement
        protected override void Place(float elapsedSeconds)
        {
            // The anchor's last position is kept once it is gone.
            if (anchor != null)
            {
                origin = anchor.AbsolutePosition - AssociatedPlanetoid.Position;
                if (!anchor.Enabled)
                {
                    anchor = null;
                }
            }
            offset += velocity * elapsedSeconds;

            Position = origin + offset;
            AbsolutePosition = Position + AssociatedPlanetoid.Position;
            Scale = Vector3.One * MathHelper.Lerp(startScale, endScale, Age);
            OrientationToPlanet = Matrix.CreateScale(Scale) *
                Matrix.CreateBillboard(AbsolutePosition, RGC.CameraProcessor.CameraPosition, RGC.CameraProcessor.CameraUpVector, Vector3.Forward);
        }
        #endregion
    }
}
