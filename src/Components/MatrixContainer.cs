using System;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// A game component that stores various matrices.
    /// This class is derived from Microsoft's own GameComponent
    /// </summary>
    public class MatrixContainer : GameComponent
    {
        /// <summary>
        /// Gets or sets the Fov angle
        /// </summary>
        public float FieldOfViewAngle
        {
            get;
            set;
        }

        private Matrix viewMatrix;

        /// <summary>
        /// Gets or sets the view matrix
        /// </summary>
        public Matrix ViewMatrix
        {
            get { return viewMatrix; }
            set { viewMatrix = value; }
        }

        private Matrix projectionMatrix;

        /// <summary>
        /// Gets or sets the projection matrix
        /// </summary>
        public Matrix ProjectionMatrix
        {
            get { return projectionMatrix; }
            set { projectionMatrix = value; }
        }

        /// <summary>
        /// Gets the view projection matrix
        /// </summary>
        public Matrix ViewProjectionMatrix
        {
            get { return ViewMatrix * ProjectionMatrix; }
        }

        /// <summary>
        /// Gets or sets the camera processor
        /// </summary>
        public CameraProcessor CameraProcessor
        {
            get;
            set;
        }


        public RailGunCharlie RGC
        {
            get;
            set;

        }

        /// <summary>
        /// Method for initialising and creating a matrix container
        /// </summary>
        /// <param name="game">This game</param>
        /// <param name="cameraProcessor">The camera processor</param>
        public MatrixContainer(RailGunCharlie game, CameraProcessor cameraProcessor)
            : base(game)
        {
            this.RGC = game;
            this.CameraProcessor = cameraProcessor;

            //initialise the FOV
            this.FieldOfViewAngle = 45.0f;
        }

        /// <summary>
        /// Method for initialising
        /// </summary>
        public override void Initialize()
        {

            base.Initialize();
        }

        /// <summary>
        /// Method for updating the matrices, called by the update loop
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            Vector3 cameraPosition = this.CameraProcessor.CameraZoomPosition;

            //if we are firing the gun, we alter the camera position
            if (this.RGC.PlayerRailGun.VibroAmount > 0.0f)
            {
                // When CameraToggle is set the shake uses the raw amplitude. Otherwise it is ten
                // times larger.
                if (this.RGC.PlayerRailGun.CameraToggle)
                {
                    // The inputs are in milliseconds, so the sine and cosine go through a full
                    // cycle in about 6 ms, which is well under one frame. That makes the offset
                    // effectively random jitter instead of a smooth circle.
                    cameraPosition.X += (float)Math.Sin(gameTime.TotalGameTime.TotalMilliseconds) * this.RGC.PlayerRailGun.VibroAmount;
                    cameraPosition.Y += (float)Math.Cos(gameTime.TotalGameTime.TotalMilliseconds) * this.RGC.PlayerRailGun.VibroAmount;
                }
                else
                {
                    cameraPosition.X += (float)Math.Sin(gameTime.TotalGameTime.TotalMilliseconds) * 10f * this.RGC.PlayerRailGun.VibroAmount;
                    cameraPosition.Y += (float)Math.Cos(gameTime.TotalGameTime.TotalMilliseconds) * 10f * this.RGC.PlayerRailGun.VibroAmount;
                }
            }

            Vector3 cameraLookAt = this.CameraProcessor.CameraLookAt;
            Vector3 cameraUpVector = this.CameraProcessor.CameraUpVector;
            //recreate the view matrix
            Matrix.CreateLookAt(ref cameraPosition, ref cameraLookAt, ref cameraUpVector, out this.viewMatrix);
            // create a perspective projection matrix for our camera
            Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(this.FieldOfViewAngle), (float)this.Game.GraphicsDevice.Viewport.Width / (float)this.Game.GraphicsDevice.Viewport.Height, 10.0f, 1000000.0f, out this.projectionMatrix);

            base.Update(gameTime);
        }


    }
}
