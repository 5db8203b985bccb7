using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Labs.Games.RGC.Components;

namespace Labs.Games.RGC.Entity
{
    /// <summary>
    /// Base of everything that lives on a planet. PositionXY is the surface coordinate in [0,1]²
    /// (X wraps, Y bounces), Altitude the height above the planet's radius. Entities are not added
    /// to Game.Components: their renderers call Update and Draw, so each entity starts disabled and
    /// hidden until its renderer resets it.
    /// </summary>
    public class GameEntity : DrawableGameComponent
    {
        /* ------------------------------------------------- */
        #region Constants
        public const float PI = (float)Math.PI;
        public const float TWO_PI = (float)(Math.PI * 2.0);
        public const float HALFPI = (float)(Math.PI / 2.0);
        public const float QUARTERPI = (float)(Math.PI / 4.0);
        #endregion
        /* ------------------------------------------------- */
        #region Member Variables
        /// <summary>
        /// Velocity in PositionXY units per second; a field so that it can be passed by ref.
        /// </summary>
        public Vector2 PositionXYAcceleration;
        /// <summary>
        /// Own orientation in radians; Y is the heading.
        /// </summary>
        public Vector3 Orientation;
        #endregion
        /* ------------------------------------------------- */
        #region Properties
        public RailGunCharlie RGC { get; set; }
        public string Name { get; set; }
        public bool CanUseName { get; set; }
        public Planetoid AssociatedPlanetoid { get; set; }

        public Vector2 PositionXY { get; set; }
        public bool ReverseXYAcceleration { get; set; }
        public Vector3 PlanetPosOrientation { get; set; }
        public float Altitude { get; set; }
        public float AltitudeAccel { get; set; }
        public bool IsOnGround
        {
            get { return Altitude < 1.0f; }
        }

        public Vector3 Scale { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 AbsolutePosition { get; set; }
        public Vector3 Acceleration { get; set; }
        public Matrix OrientationToPlanet { get; set; }
        public Matrix SurfaceOrientationToPlanet { get; set; }

        public Matrix ShadowMatrix { get; set; }
        public bool ShadowAdded { get; set; }

        public BoundingSphere BoundingSphere { get; set; }
        public float BoundingSphereRadius { get; set; }
        public int Score { get; set; }

        public Texture2D RadarSprite { get; set; }
        public Color RadarColour { get; set; }
        public bool RadarSpriteOrientates { get; set; }
        public float RadarSpriteScale { get; set; }

        /// <summary>
        /// Distance from the player's rail gun, taken from both absolute positions when read.
        /// </summary>
        public float DistanceToPlayer
        {
            get
            {
                if (RGC.PlayerRailGun == null)
                    return 0f;
                return (AbsolutePosition - RGC.PlayerRailGun.AbsolutePosition).Length();
            }
        }
        #endregion
        /* ------------------------------------------------- */
        #region Initialisation
        public GameEntity(RailGunCharlie rgc)
            : base(rgc)
        {
            RGC = rgc;
            Enabled = false;
            Visible = false;
            Scale = Vector3.One;
            RadarColour = Color.White;
            RadarSpriteScale = 1.0f;
            OrientationToPlanet = Matrix.Identity;
            SurfaceOrientationToPlanet = Matrix.Identity;
            ShadowMatrix = Matrix.Identity;
        }
        #endregion
        /* ------------------------------------------------- */
        #region Placement
        public void MovePositionXY(float elapsedSeconds)
        {
            Helper.GameEntityStandard.MovePositionXY(this, elapsedSeconds);
        }

        public void TranslatePositionXY()
        {
            Helper.GameEntityStandard.TranslatePositionXY(this);
        }

        /// <summary>
        /// Scale and own orientation, lifted to Radius + Altitude, turned to the surface position
        /// and the planet's spin, then moved to the planet centre.
        /// </summary>
        public void CalculateOrientationToPlanet()
        {
            OrientationToPlanet = GetPlanetMatrix(Matrix.CreateFromYawPitchRoll(Orientation.Y, Orientation.X, Orientation.Z), AssociatedPlanetoid.Radius + Altitude);
        }

        /// <summary>
        /// The same at ground level, turned by the heading only: where the shadow lies.
        /// </summary>
        public void CalculateSurfaceOrientationToPlanet()
        {
            SurfaceOrientationToPlanet = GetPlanetMatrix(Matrix.CreateRotationY(Orientation.Y), AssociatedPlanetoid.Radius);
        }

        private Matrix GetPlanetMatrix(Matrix rotation, float height)
        {
            return Matrix.CreateScale(Scale) * rotation *
                Matrix.CreateTranslation(0, height, 0) *
                Matrix.CreateRotationZ(PlanetPosOrientation.Y) *
                Matrix.CreateRotationY(AssociatedPlanetoid.Rotation + PlanetPosOrientation.X) *
                Matrix.CreateTranslation(AssociatedPlanetoid.Position);
        }

        public void CalculateAbsolutePosition()
        {
            AbsolutePosition = Vector3.Transform(Vector3.Zero, OrientationToPlanet);
        }

        /// <summary>
        /// Hands the entity to the shadow renderer at most once a frame; Draw clears the flag.
        /// </summary>
        public void AddShadow(Matrix shadowMatrix)
        {
            ShadowMatrix = shadowMatrix;
            if (!ShadowAdded)
            {
                ShadowAdded = true;
                RGC.ShadowRenderer.AddShadow(this);
            }
        }
        #endregion
        /* ------------------------------------------------- */
        #region Game Loop
        public override void Update(GameTime gameTime)
        {
            UpdateGameEntity(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            DrawGameEntity(gameTime);
            ShadowAdded = false;
            base.Draw(gameTime);
        }

        /// <summary>
        /// Overridden by each kind of entity; the base has nothing of its own to update.
        /// </summary>
        public virtual void UpdateGameEntity(GameTime gameTime)
        {
        }

        public virtual void DrawGameEntity(GameTime gameTime)
        {
        }
        #endregion
    }
}
