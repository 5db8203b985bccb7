using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Labs.Games.RGC.Instancing;
using Labs.Games.RGC.Entity;

namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// The enemies' laser bolts: a fixed pool of bolts flying straight from where they were fired
    /// towards their target point. A bolt that reaches the player hits the player's rail gun.
    /// </summary>
    public class LaserBoltRenderer : DrawableGameComponent
    {
        /* ------------------------------------------------- */
        #region Member Variables
        private static int SIZE = 64;
        /// <summary>
        /// World units per second.
        /// </summary>
        private static float BOLT_SPEED = 1500.0f;
        private Matrix[] instanceTransforms;
        #endregion
        /* ------------------------------------------------- */
        #region Properties
        public InstancedModel LaserBoltModel { get; set; }
        public RailGunCharlie RGC { get; set; }

        public List<LaserBolt> LaserBolts { get; set; }
        public List<LaserBolt> VisibleLaserBolts { get; set; }

        /// <summary>
        /// The pool is filled here; when every bolt is in flight a spawn request is dropped.
        /// </summary>
        public LaserBoltRenderer(RailGunCharlie game)
            : base(game)
        {
            RGC = game;
            LaserBolts = new List<LaserBolt>(SIZE);
            VisibleLaserBolts = new List<LaserBolt>(SIZE);
            for (int i = 0; i < SIZE; i++)
            {
                LaserBolts.Add(new LaserBolt(game));
            }
        }
        #endregion
        /* ------------------------------------------------- */
        #region Initialisation and Loading

        public void SetUpGameComponents()
        {
            LaserBoltModel = Game.Content.Load<InstancedModel>("FBX/Noxin/LaserBolt/laserbolt");
        }

        #endregion
        /* ------------------------------------------------- */
        #region Spawn

        /// <summary>
        /// Fires a bolt from start towards target, both relative to the planet centre. It flies
        /// on past the target for half as far again before it fades, unless it hits the ground
        /// or the player first.
        /// </summary>
        public void SpawnLaserBolt(Vector3 start, Vector3 target)
        {
            Vector3 direction = target - start;
            float distance = direction.Length();
            if (distance <= 0f)
            {
                return;
            }

            foreach (LaserBolt lb in LaserBolts)
            {
                if (!lb.Enabled)
                {
                    lb.Spawn(start, direction * (BOLT_SPEED / distance), 1.5 * distance / BOLT_SPEED, RGC.Planet);
                    break;
                }
            }
        }

        #endregion
        /* ------------------------------------------------- */
        #region Update and Draw

        public override void Update(GameTime gameTime)
        {
            VisibleLaserBolts.Clear();

            foreach (LaserBolt lb in LaserBolts)
            {
                if (lb.Enabled)
                {
                    lb.Update(gameTime);
                    if (lb.Enabled)
                    {
                        if (RGC.PlayerRailGun.BoundingSphere.Contains(lb.AbsolutePosition) == ContainmentType.Contains)
                        {
                            // The bolt is spent on the player.
                            lb.Enabled = false;
                            lb.Visible = false;
                            RGC.ExplosionRenderer.SpawnCloudExplosion(lb.Position, new Vector4(1.0f, 0.3f, 0.1f, 1.0f), 0.5, 12.0f);
                            RGC.PlayerRailGun.HitSomething();
                        }
                        else if (lb.DistanceToPlayer < RGC.VisualDistance)
                        {
                            VisibleLaserBolts.Add(lb);
                        }
                    }
                }
            }

            // The player's bolts fly under the gun's own update and are drawn here with these,
            // while the gun itself is shown.
            if (RGC.PlayerRailGun.Visible)
            {
                foreach (LaserBolt lb in RGC.PlayerRailGun.LaserBolts)
                {
                    if (lb.Visible)
                    {
                        VisibleLaserBolts.Add(lb);
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// All visible bolts in one instanced draw, translucent and without depth writes.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (VisibleLaserBolts.Count > 0)
            {
                RenderState rs = GraphicsDevice.RenderState;
                rs.DepthBufferEnable = true;
                rs.DepthBufferWriteEnable = false;
                rs.AlphaBlendEnable = true;
                rs.AlphaTestEnable = false;

                Array.Resize(ref instanceTransforms, VisibleLaserBolts.Count);
                int i = 0;
                foreach (LaserBolt lb in VisibleLaserBolts)
                {
                    // A bolt's orientation is already its billboard in world space.
                    instanceTransforms[i++] = lb.OrientationToPlanet;
                }
                LaserBoltModel.DrawInstances(instanceTransforms, RGC.MatrixContainer.ViewMatrix, RGC.MatrixContainer.ProjectionMatrix);

                rs.DepthBufferWriteEnable = true;
            }

            base.Draw(gameTime);
        }

        #endregion
    }
}
