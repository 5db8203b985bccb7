/*
 * Gun entity mounted on another game entity. Each update, its orientation is rebuilt from the
 * host's orientation and a fixed offset, a fire delay counts down, and it may fire a laser bolt at
 * the player through the bolt renderer. Reset attaches it to a host and must come before the first
 * update, because UpdateGameEntity reads AssociatedGameEntity. Once the host is disabled, the gun
 * disables and hides itself, which makes it free for NoxinGunRenderer to hand out again.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Labs.Games.RGC.Entity;

namespace Labs.Games.RGC.Components
{
    public class NoxinGun : GameEntity 
    {
        /* ------------------------------------------------- */
        #region Member Variables

        System.Random rnd;
        #endregion
        /* ------------------------------------------------- */
        #region Properties

        public double FireDelay { get; set; }
        public Entity.GameEntity AssociatedGameEntity { get; set; }

        public Matrix OffsetMatrix { get; set; }
        public bool AimAtPlayer { get; set; }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="rgc"></param>
        public NoxinGun(RailGunCharlie rgc)
            : base(rgc)
        {
        }

        #endregion
        /* ------------------------------------------------- */
        #region Update Method

        /// <summary>
        /// Timeslice the gun 
        /// </summary>
        /// <param name="gameTime"></param>
        public override void UpdateGameEntity(GameTime gameTime)
        {
            // The offset is applied first and the host's orientation second, so OffsetMatrix is
            // expressed in the host's local frame.
            OrientationToPlanet = OffsetMatrix * AssociatedGameEntity.OrientationToPlanet;
            // Transforming the origin yields the translation part of the combined matrix, which is
            // the gun's world position.
            AbsolutePosition = Vector3.Transform(Vector3.Zero, OrientationToPlanet);
            
            FireDelay = FireDelay - gameTime.ElapsedGameTime.TotalSeconds;

            // The delay is not reset when the random roll fails, so once it expires the gun
            // retries every frame. Next(100) gives 0 to 99. At difficulty 0.5 the limit is 25, so
            // about one frame in four passes the roll. The player must also be within half the
            // visual distance.
            if ((FireDelay < 0) && AimAtPlayer && RGC.Rnd.Next(100) < (50.0f * RGC.LevelManager.LevelDifficulty) && DistanceToPlayer < (RGC.VisualDistance / 2.0f))
            {
                //laser  start - target
                FireGun(AbsolutePosition - AssociatedGameEntity.AssociatedPlanetoid.Position, RGC.PlayerRailGun.PlanetaryPosition * 0.995f);
            }

            if (!AssociatedGameEntity.Enabled)
            {
                Enabled = false;
                Visible = false;
            }
        }
        /// <summary>
        /// Fire a gun - boppam!
        /// </summary>
        /// <param name="start"></param>
        /// <param name="target"></param>
        public void FireGun(Vector3 start, Vector3 target)
        {
            RGC.NoxinLaserBoltRenderer.SpawnLaserBolt(start, target);
            // Next(5) gives 0 to 4, so the base delay is 5 to 9 seconds. At difficulty 0.7 the
            // factor is 0.5, giving 2.5 to 4.5 seconds. At difficulty 1.2 or above the product is
            // zero or negative.
            FireDelay =  (5 + RGC.Rnd.Next(5)) * (1.2 - RGC.LevelManager.LevelDifficulty);
        }
        #endregion
        #region Reset

        /// <summary>
        /// FireDelay and AimAtPlayer are not set here. A recycled gun keeps the delay left from its
        /// previous use, and ResetGun sets AimAtPlayer.
        /// </summary>
        public void Reset(Entity.GameEntity associatedGameEntity, Matrix offset)
        {

            Visible = true;
            Enabled = true;
            AssociatedGameEntity = associatedGameEntity;
            AssociatedPlanetoid = AssociatedGameEntity.AssociatedPlanetoid;
            OffsetMatrix = offset;
        }

        #endregion
    }
}
