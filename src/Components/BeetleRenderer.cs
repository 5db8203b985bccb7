/*
 * Manages a fixed pool of beetle enemies on one planetoid: the constructor builds the pool,
 * ResetBeetles enables a leading portion of it with fresh state, models and radar entries, and
 * Reset turns every beetle off. Each Update rebuilds two per-frame lists from the pool: the
 * beetles still enabled after updating and, of those, the ones nearer the player than the game's
 * visual distance. Draw renders only that second list, so what appears on screen reflects the
 * latest Update.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using Labs.Games.RGC.Instancing;
using Labs.Games.RGC.Entity.Monsters;
using Labs.Games.RGC.AI;
#endregion
namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// Keeps a pool of beetles, updates the enabled ones and draws
    /// those within visual distance of the player.
    /// </summary>
    public class BeetleRenderer : DrawableGameComponent
    {
        /// <summary>
        /// Pool size: the constructor creates exactly this many beetles, so no more than six can
        /// ever be enabled, whatever count is passed to ResetBeetles.
        /// </summary>
        private static int SIZE = 6;
        private static bool DEBUG = false;
        private static bool DEBUG_COLLISION = false;
        private static Vector3 ACCEL_MIN = new Vector3(-100, -100, -100);
        private static Vector3 ACCEL_MAX = new Vector3(100, 100, 100);

        private SpriteBatch spriteBatch;
        private Random rnd;

        public Model BeetleBody;
        public Model BeetleLeg;
        public Model BeetleGun;
        public Model ThrustModel;
        public Planetoid AssociatedPlanetoid { get; set; }
        public float Alpha { get; set; }
        public RailGunCharlie RGC { get; set; }
        public List<Beetle> Beetles { get; set; }
        public List<Beetle> EnabledBeetles { get; set; }
        public List<Beetle> VisibleBeetles { get; set; }
        public Texture2D DefaultRadarSprite { get; set; }
        public BeetleRenderer(RailGunCharlie game) : base(game)
        {
            RGC = game;
            Alpha = 1;

            // Seeded from the tick count, so the per-beetle seeds drawn later differ between runs.
            rnd = new Random(Environment.TickCount);


            Beetles = new List<Beetle>(SIZE);
            EnabledBeetles = new List<Beetle>(SIZE);
            VisibleBeetles = new List<Beetle>(SIZE);

            for (int i = 0; i < SIZE; i++)
            {
                Beetle beetle = new Beetle(RGC);
                beetle.Name = "Beetle";
                beetle.CanUseName = true;
                // ResetBeetles assigns the three models again, so models set on this renderer
                // after construction still reach each beetle it enables.
                beetle.BodyModel = BeetleBody;
                beetle.LegModel = BeetleLeg;
                beetle.ThrustModel = ThrustModel;
                Beetles.Add(beetle);
            }

        }

        /// <summary>
        /// Disable all beetles
        /// </summary>
        public void Reset()
        {
            // Visible is cleared too; ResetBeetles turns both flags back on for the beetles it
            // enables.
            foreach (Beetle beetle in Beetles)
            {
                beetle.Enabled = false;
                beetle.Visible = false;
            }
        }

        /// <summary>
        /// Make sure that a certain amount of beetles are loaded
        /// </summary>
        /// <param name="number">Number of beetles to be enabled</param>
        public void ResetBeetles(int number)
        {
            // The count is clamped to 1..32, but only the pool's six beetles exist, so for example
            // 10 enables all six and 0 enables just the first.
            if (number < 1)
            {
                number = 1;
            }
            if (number > 32)
            {
                number = 32;
            }

            int i = 0;

            foreach (Beetle beetle in Beetles)
            {
                if (i < number)
                {
                    // Each enabled beetle gets its own seed in 0..999999, drawn from the shared
                    // generator.
                    beetle.Reset(AssociatedPlanetoid, rnd.Next((int)1E6));
                    beetle.Enabled = true;
                    beetle.Visible = true;
                    beetle.BodyModel = BeetleBody;
                    beetle.LegModel = BeetleLeg;
                    beetle.ThrustModel = ThrustModel;
                    // Life scales with difficulty and is truncated to an int: a difficulty of 1.5
                    // gives 600, and 0.25 gives 100.
                    beetle.Life = (int)(400 * RGC.LevelManager.LevelDifficulty);
                    beetle.RadarSprite = DefaultRadarSprite;
                    beetle.RadarSpriteOrientates = true;
                    RGC.Radar.GameEntities.Remove(beetle);
                    RGC.Radar.GameEntities.Add(beetle);
                }
                else
                {
                    // Beetles past the requested count are skipped by Update, and so never reach
                    // VisibleBeetles or Draw.
                    beetle.Enabled = false;
                }

                i++;
            }
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            base.LoadContent();
        }

        /// <summary>
        /// This is called when the game should update itself.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Both lists are rebuilt from scratch every frame, so they hold only this frame's
            // results.
            EnabledBeetles.Clear();
            VisibleBeetles.Clear();


            foreach (Beetle beetle in Beetles)
            {
                if(beetle.Enabled)
                {
                    beetle.Update(gameTime);
                    // Checked again after updating: a beetle whose own Update switched Enabled off
                    // is kept out of both lists this frame.
                    if (beetle.Enabled)
                    {
                        EnabledBeetles.Add(beetle);
                        // The comparison is strict, so a beetle at exactly the visual distance is
                        // not drawn.
                        if (beetle.DistanceToPlayer < RGC.VisualDistance)
                        {
                            VisibleBeetles.Add(beetle);
                        }
                    }
                }
            }
            
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Draws the list built by the latest Update, so a beetle enabled since then is not
            // drawn until the next Update runs.
            foreach(Beetle beetle in VisibleBeetles)
            {
                beetle.Draw(gameTime);
            }
            base.Draw(gameTime);
        }


    }
}
