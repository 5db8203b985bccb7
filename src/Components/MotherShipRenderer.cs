using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Labs.Games.RGC.Entity;

namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// Keeps a pool of motherships, updates the enabled ones and draws those within visual
    /// distance of the player.
    /// </summary>
    public class MotherShipRenderer : DrawableGameComponent
    {
        /* ------------------------------------------------- */
        #region Member Variables
        private static int SIZE = 4;
        #endregion
        /* ------------------------------------------------- */
        #region Properties
        public Model MotherShipModel { get; set; }
        public RailGunCharlie RGC { get; set; }

        public List<MotherShip> MotherShips { get; set; }
        public List<GameEntity> EnabledGameEntities { get; set; }
        public List<GameEntity> VisibleGameEntities { get; set; }

        public Texture2D DefaultRadarSprite { get; set; }

        public MotherShipRenderer(RailGunCharlie game)
            : base(game)
        {
            RGC = game;
        }

        /// <summary>
        /// Disables every mothership, returning it to the pool.
        /// </summary>
        public void Reset()
        {
            foreach (MotherShip ms in MotherShips)
            {
                ms.Life = 0;
                ms.Visible = false;
                ms.Enabled = false;
            }
        }

        /// <summary>
        /// Brings in a mothership over a surface position of the game's planet; null when all SIZE
        /// are in use.
        /// </summary>
        public MotherShip SpawnMotherShip(Vector2 positionXY)
        {
            MotherShip mother = null;
            foreach (MotherShip ms in MotherShips)
            {
                if (!ms.Enabled)
                {
                    mother = ms;
                    break;
                }
            }

            if (mother != null)
            {
                mother.Reset(positionXY, RGC.Planet);
                mother.RadarSprite = DefaultRadarSprite;
                mother.RadarColour = Color.Magenta;
                mother.RadarSpriteOrientates = true;
            }
            return mother;
        }
        #endregion
        /* ------------------------------------------------- */
        #region Initialisation and Loading

        /// <summary>
        /// Loads the model and radar sprite and builds the pool; Reset, Update and Draw need it
        /// first.
        /// </summary>
        public void SetUpGameComponents()
        {
            MotherShipModel = Game.Content.Load<Model>("FBX/NoxinMotherShip/MotherShip");
            DefaultRadarSprite = Game.Content.Load<Texture2D>("Sprites/Radar/radar_mothership");

            MotherShips = new List<MotherShip>(SIZE);
            EnabledGameEntities = new List<GameEntity>(SIZE);
            VisibleGameEntities = new List<GameEntity>(SIZE);
            for (int i = 0; i < SIZE; i++)
            {
                MotherShip ms = new MotherShip(RGC);
                ms.MotherShipModel = MotherShipModel;
                ms.Name = "Mothership";
                ms.CanUseName = true;
                MotherShips.Add(ms);

                // Removing before adding keeps one radar entry per mothership.
                RGC.Radar.GameEntities.Remove(ms);
                RGC.Radar.GameEntities.Add(ms);
            }
        }

        #endregion
        /* ------------------------------------------------- */
        #region Game Loop
        public override void Update(GameTime gameTime)
        {
            EnabledGameEntities.Clear();
            VisibleGameEntities.Clear();

            foreach (GameEntity ms in MotherShips)
            {
                // A mothership destroyed in its own update is left out of both lists.
                if (ms.Enabled)
                {
                    ms.Update(gameTime);
                    if (ms.Enabled)
                    {
                        EnabledGameEntities.Add(ms);
                        if (ms.DistanceToPlayer < RGC.VisualDistance)
                        {
                            VisibleGameEntities.Add(ms);
                        }
                    }
                }
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            foreach (GameEntity ms in VisibleGameEntities)
            {
                ms.Draw(gameTime);
            }
            base.Draw(gameTime);
        }
        #endregion
    }
}
