/*
 * Moves a camera's position and look-at point toward target values, either at once or by timed
 * linear interpolation. Callers set CameraTargetPosition and CameraTargetLookAt, and may call
 * SmoothPositionTransition or SmoothLookAtTransition to start a timed move from wherever the
 * camera is now. Update then advances each timer every frame and writes CameraPosition and
 * CameraLookAt. Position and look-at run on separate timers, so one can glide while the other
 * snaps.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using Labs.Games.RGC.Entity;

namespace Labs.Games.RGC.Components
{
    public class CameraProcessor : GameComponent
    {
        #region Variables
        /// <summary>
        /// Seconds left in the current position transition; zero means Update copies the target
        /// directly.
        /// </summary>
        double positionLerpTimer;
        double positionLerpTimerDuration = 4f;
        double lookAtLerpTimer;
        double lookAtLerpTimerDuration = 4f;
        Vector3 cameraStartPosition;
        Vector3 cameraStartLookAt;
        public Vector3 CameraTargetPosition;
        public Vector3 CameraPosition;
        public Vector3 CameraTargetLookAt;
        public Vector3 CameraLookAt;
        public Vector3 CameraUpVector;
        float acceleration = 1000f;
        #endregion
        #region Properties
        public float ZoomPCT { get; set; }
        public Vector3 CameraZoomPosition
        {
            get
            {
                // ZoomPCT of 0 gives CameraPosition, 1 gives CameraLookAt, and 0.5 gives the
                // midpoint between them.
                return Vector3.Lerp(CameraPosition, CameraLookAt, ZoomPCT);
            }
        }
        private RailGunCharlie rgc;
        public RailGunCharlie RGC
        {
            get { return rgc; }
            set { rgc = value; }
        }
        public float Acceleration
        {
            get { return acceleration; }
            set { acceleration = value; }
        }
        #endregion
        #region Initialisation
        public CameraProcessor(RailGunCharlie game) : base(game)
        {
            this.rgc = game;
            CameraUpVector = Vector3.Up;
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        #endregion
        #region Update
        public override void Update(GameTime gameTime)
        {
            #region Lerp camera during timer
            // Each timer counts down by frame time and is clamped at zero, so the ratio used below
            // never goes negative.
            if (positionLerpTimer > 0)
            {
                positionLerpTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                if (positionLerpTimer < 0) { positionLerpTimer = 0; }
            }
            if (lookAtLerpTimer > 0)
            {
                lookAtLerpTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                if (lookAtLerpTimer < 0) { lookAtLerpTimer = 0; }
            }
            if (positionLerpTimer > 0)
            {
                CalculateCameraPosition();
            }
            else
            {
                // With no transition running, the camera snaps to its target, so a changed target
                // takes effect on the next Update.
                CameraPosition = CameraTargetPosition;
            }
            if (lookAtLerpTimer > 0)
            {
                CalculateCameraLookAt();
            }
            else
            {
                CameraLookAt = CameraTargetLookAt;
            }
            #endregion
            base.Update(gameTime);
        }
        #endregion
        #region Smooth Camera
        private void CalculateCameraPosition()
        {
            // The ratio falls from 1 to 0 as the timer runs out, and the lerp goes from target
            // toward start, so the camera begins at the start point and ends on the target. With a
            // duration of 2 and 0.5 s elapsed, the ratio is 0.75, so the position is three
            // quarters of the way back toward the start.
            float SmoothTransition = (float)(positionLerpTimer / positionLerpTimerDuration);
            CameraPosition = Vector3.Lerp(CameraTargetPosition, cameraStartPosition, SmoothTransition);
        }
        private void CalculateCameraLookAt()
        {
            float SmoothTransition = (float)(lookAtLerpTimer / lookAtLerpTimerDuration);
            CameraLookAt = Vector3.Lerp(CameraTargetLookAt, cameraStartLookAt, SmoothTransition);
        }
        public void SmoothPositionTransition(double duration)
        {
            // A duration of zero or less leaves the timer inactive, so the next Update snaps to
            // the target and never divides by the duration.
            positionLerpTimer = duration;
            positionLerpTimerDuration = duration;
            // Starting from the current position, even mid-transition, keeps a retargeted move
            // continuous.
            cameraStartPosition = CameraPosition;
        }
        public void SmoothLookAtTransition(double duration)
        {
            lookAtLerpTimer = duration;
            lookAtLerpTimerDuration = duration;
            cameraStartLookAt = CameraLookAt;
        }
        #endregion
    }
}
