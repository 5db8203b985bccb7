using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Labs.Games.RGC.Components;
using Labs.Games.RGC.Helper;

namespace Labs.Games.RGC.Entity.Particles
{
    /// <summary>
    /// Base of the explosion particles that the explosion renderer pools: a model that lives for
    /// a set time at a point relative to the planet centre, fading out as it ages. Created
    /// disabled and hidden; Spawn reuses the same instance.
    /// </summary>
    public abstract class Particle : GameEntity
    {
        /* ------------------------------------------------- */
        #region Member Variables
        private double startLife;
        #endregion
        /* ------------------------------------------------- */
        #region Properties
        /// <summary>
        /// Seconds left to live.
        /// </summary>
        public double Life { get; set; }
        /// <summary>
        /// Colour and, in W, the opacity at spawn.
        /// </summary>
        public Vector4 Colour { get; set; }
        public Model Model { get; set; }
        /// <summary>
        /// Texture laid on the model, or null to keep the model's own.
        /// </summary>
        public Texture2D Texture { get; set; }

        /// <summary>
        /// 0 at spawn, 1 when the particle dies.
        /// </summary>
        public float Age
        {
            get { return (float)(1.0 - Life / startLife); }
        }

        /// <summary>
        /// The colour's opacity, fading to nothing over the particle's life.
        /// </summary>
        public float Alpha
        {
            get { return Colour.W * (1.0f - Age); }
        }
        #endregion
        /* ------------------------------------------------- */
        #region Initialisation
        public Particle(RailGunCharlie rgc)
            : base(rgc)
        {
            Enabled = false;
            Visible = false;
        }

        /// <summary>
        /// Starts the particle at a planet-relative position. A life of zero or less still shows
        /// the particle for one frame.
        /// </summary>
        protected void Spawn(Vector3 position, Vector4 colour, double life, Model model, Texture2D texture, Planetoid planet)
        {
            AssociatedPlanetoid = planet;
            Position = position;
            AbsolutePosition = position + planet.Position;
            Colour = colour;
            Model = model;
            Texture = texture;
            Life = Math.Max(life, 0.001);
            startLife = Life;
            Enabled = true;
            Visible = true;
            Place(0f);
        }
        #endregion
        /* ------------------------------------------------- */
        #region Game Loop
        public override void UpdateGameEntity(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Life -= elapsed;
            if (Life <= 0)
            {
                Life = 0;
                Enabled = false;
                Visible = false;
            }
            else
            {
                Place(elapsed);
            }
        }

        /// <summary>
        /// Moves and sizes the particle for its age and rebuilds Position, AbsolutePosition and
        /// OrientationToPlanet.
        /// </summary>
        protected abstract void Place(float elapsedSeconds);

        /// <summary>
        /// Tints the model's effects with the colour, lays the texture on them, and draws the
        /// model at the particle's opacity; Render.DrawModel blends it since that is below 1.
        /// </summary>
        public override void DrawGameEntity(GameTime gameTime)
        {
            Vector3 colour = new Vector3(Colour.X, Colour.Y, Colour.Z);
            foreach (ModelMesh mesh in Model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.DiffuseColor = colour;
                    effect.EmissiveColor = colour;
                    if (Texture != null)
                    {
                        effect.Texture = Texture;
                        effect.TextureEnabled = true;
                    }
                }
            }

            // The position is taken out of the world matrix and handed over separately, so the
            // light falls along it, from the planet centre.
            Render.DrawModel(RGC, Model, OrientationToPlanet * Matrix.CreateTranslation(-AbsolutePosition), AbsolutePosition, Alpha);
            base.DrawGameEntity(gameTime);
        }
        #endregion
    }
}
