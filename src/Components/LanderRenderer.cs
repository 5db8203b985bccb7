using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Labs.Games.RGC.Entity;

namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// Keeps a fixed pool of SIZE landers that are created once and reused. An entity is free while
    /// it is disabled. Each frame, this component rebuilds the enabled and visible lists that Draw
    /// uses.
    /// </summary>
    public class LanderRenderer : DrawableGameComponent
    {
        // Initialize debugging stuff...
        private static bool DEBUG = false;
        private static bool DEBUG_COLLISION = false;

        // Number of Landers we can create at any one time
        private static int SIZE = 8;

        // Acceleration limits for the Landers
        private static Vector3 ACCEL_MIN = new Vector3(-100, -100, -100);
        private static Vector3 ACCEL_MAX = new Vector3(100, 100, 100);

        // Global variables
        private SpriteBatch spriteBatch;
        private Random rnd;

        // Provide access to the planet that the lander renderer is associated with
        public Planetoid AssociatedPlanetoid { get; set; }

        // Provide access to 3D model of the lander
        public Model LanderModel { get; set; }

        // Provide access to 3D model of the lander damage
        public Model LanderLegModel { get; set; }

        // Provide access to 3D model of the mutant
        public Model MutantModel { get; set; }

        // Provide access to 3D model of the mutant damage
        public Model MutantLegModel { get; set; }

        // Reference to the game object
        public RailGunCharlie RGC { get; set; }
        
        // List of all lander objects
        public List<Lander> Landers { get; set; }

        // List of landers that are enabled
        public List<GameEntity> EnabledGameEntities { get; set; }

        // List of landers that are enabled and visible (in range - not culled by draw distance or behind the curve)
        public List<GameEntity> VisibleGameEntities { get; set; }

        // 2D image/texture of the default (normal) lander radar blip
        public Texture2D DefaultRadarSprite { get; set; }

        // 2D image/texture of the pick up radar blip, which changes the colour of the lander (appears on the radar as a blue blip)
        public Texture2D PickUpRadarSprite { get; set; }
       
        public LanderRenderer(RailGunCharlie game)
            : base(game)
        {
            this.RGC = game;
            // The random generator is seeded from the tick count, so each run differs.
            rnd = new Random(Environment.TickCount);
        }

        /// <summary>
        /// Resets the Landers.
        /// </summary>
        public void ResetLanders()
        {
            // Frees every lander for reuse. Setting Life to 0 also keeps the component's Enabled
            // and Visible handlers from turning them back on.
            foreach (Lander lander in Landers)
            {
                lander.Life = 0d;
                lander.Visible = false;
                lander.Enabled = false;
            }
        }

        /// <summary>
        /// Spawns the Lander.
        /// </summary>
        /// <param name="positionXY">The position XY.</param>
        /// <param name="mother">The mother.</param>
        /// <returns></returns>
        public Lander SpawnLander(Vector2 positionXY, MotherShip mother)
        {
                // Returns null when the pool is full, and the caller must check for that. The
                // lander keeps its mothership as parent.
                Lander lander = FindFreeLander();
                if (lander != null)
                {
                    // Reset the lander
                    lander.Reset(positionXY, this.AssociatedPlanetoid);

                    // Configure this as a normal lander
                    lander.RadarSprite = this.DefaultRadarSprite;
                    lander.RadarColour = Color.LimeGreen;
                    lander.RadarSpriteOrientates = false;
                    lander.ParentMotherShip = mother; // This lander came from a mothership - so assign it

                    lander.Name = "Snatcher";
                    lander.CanUseName = true;

                    // Special case for mutant planet level
                    if (this.AssociatedPlanetoid.RenderMode == Planetoid.RenderModes.mutant)
                    {
                        lander.FlightMode = Lander.FlightModes.MutantAttack;
                        lander.Type = Lander.Types.Mutant;
                        lander.Target = RGC.PlayerRailGun.RailGunGameEntity;
                        lander.Name = "Mutant Snatcher";
                        lander.CanUseName = true;
                    }
                }
                return lander;

        }

        /// <summary>
        /// Spawns the Lander withough an associated mothership
        /// </summary>
        /// <param name="positionXY">The position XY.</param>
        /// <returns>True if the lander spawn was sucessfull, false if there was no free (disabled) lander in the Landers List</returns>
        public bool SpawnLander(Vector2 positionXY)
        {
            // Check if there are any free lander objects int the list
            Lander lander = FindFreeLander();
            
            // Not free objects found return false
            if (lander == null)
                return false;
            else // Lander object found -- spawn normal lander
            {
                // Reset the lander
                lander.Reset(positionXY, this.AssociatedPlanetoid);

                // Configure this as a normal lander
                lander.RadarSprite = this.DefaultRadarSprite;
                lander.RadarColour = Color.LimeGreen;
                lander.RadarSpriteOrientates = false;

                lander.Name = "Snatcher";
                lander.CanUseName = true;

                // Special case for mutant planet level
                // Override the normal behaviour and make this lander mutant :)
                if (this.AssociatedPlanetoid.RenderMode == Planetoid.RenderModes.mutant)
                {
                    lander.FlightMode = Lander.FlightModes.MutantAttack;
                    lander.Type = Lander.Types.Mutant;
                    lander.Target = RGC.PlayerRailGun.RailGunGameEntity;
                    lander.Name = "Mutant Snatcher";
                    lander.CanUseName = true;
                }

                // Done
                return true;
            }
        }

        /// <summary>
        /// Finds a free lander.
        /// </summary>
        /// <returns>The first disabled lander, null if all landers are enabled</returns>
        private Lander FindFreeLander()
        {
            // This is a linear scan over at most SIZE entries that returns the first disabled
            // lander.
            Lander lander = null;
            foreach (Lander l in Landers)
            {
                if (!l.Enabled)
                {
                    lander = l;
                    break;
                }
            }
            return lander;
        }

        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load content.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Creates the sprite batch and loads the lander models and radar sprite.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(this.GraphicsDevice);
            this.SetUpGameComponents();
            base.LoadContent();
        }

        /// <summary>
        /// Loads game components etc that will span entire play session
        /// </summary>
        public void SetUpGameComponents()
        {
            // Load the lander model
            LanderModel = this.Game.Content.Load<Model>("FBX/NoxinLander/Lander");

            // Load the lander damage model
            LanderLegModel = this.Game.Content.Load<Model>("FBX/NoxinLander/Lander_leg");

            // Load the Mutant model
            MutantModel = this.Game.Content.Load<Model>("FBX/NoxinLander/Mutant");

            // Load the Mutant damage model
            MutantLegModel = this.Game.Content.Load<Model>("FBX/NoxinLander/Mutant_leg");

            // Load the pickup (abduction) radar sprite/blip
            PickUpRadarSprite = this.Game.Content.Load<Texture2D>("Sprites/hud/hud_abduction");
            
            // Initialize collections
            Landers = new List<Lander>(SIZE);
            // EnabledGameEntities and VisibleGameEntities are pre-sized to the pool, so they never
            // grow beyond SIZE.
            EnabledGameEntities = new List<GameEntity>(SIZE);
            VisibleGameEntities = new List<GameEntity>(SIZE);
            
            // Create the Lander objects and add them to the Landers list
            for (int i = 0; i < SIZE; i++)
            {
                // The models are shared across the pool, and every lander starts as a normal type.
                Lander lander = new Lander(this.RGC, Lander.Types.Lander);
                lander.LanderModel = LanderModel;
                lander.MutantModel = MutantModel;
                lander.LanderLegModel = LanderLegModel;
                lander.MutantLegModel = MutantLegModel;

                //Give them a name...
                lander.Name = "Snatcher";
                lander.CanUseName = true;

                // Keep ref to the lander
                Landers.Add(lander);

                //AND make it show up on radar in black & white.
                this.RGC.Radar.GameEntities.Remove(lander);
                this.RGC.Radar.GameEntities.Add(lander);
            }

            // Assign enabled handler
            EnabledChanged += new EventHandler(LanderRenderer_EnabledChanged);
            VisibleChanged += new EventHandler(LanderRenderer_VisibleChanged);
        }

        // Landers visiblity changed
        private void LanderRenderer_VisibleChanged(object sender, EventArgs e)
        {
            // Only landers with Life above 0 follow the component's visibility and enabled state,
            // so dead pool slots stay hidden and free.
            foreach (Lander lander in Landers)
            {
                if(lander.Life>0.0)
                    lander.Visible = this.Visible;
            }
        }

        // Landers enabled state changed
        private void LanderRenderer_EnabledChanged(object sender, EventArgs e)
        {
            foreach (Lander lander in Landers)
            {
                if (lander.Life > 0.0)
                    lander.Enabled = this.Enabled;
            }
        }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            // Clear lists
            EnabledGameEntities.Clear();
            VisibleGameEntities.Clear();
            
            // Update the ones that are enabled
            foreach (GameEntity ge in Landers)
            {
                // The second Enabled check is needed because a lander's own Update may disable it.
                // A lander disabled that way is left out of both lists for this frame.
                if (ge.Enabled)
                {
                    //Update may disable it...
                    ge.Update(gameTime);
                    
                    // Still enabled so keep going...
                    if (ge.Enabled)
                    {
                        Lander lander = (Lander)ge;
                        
                        // Reset Landers radar colour if not abducting
                        if (lander.FlightMode != Lander.FlightModes.PickUp)
                        {
                            lander.RadarSprite = this.DefaultRadarSprite;

                            // Use magenta instead of green on mutant level...
                            if (lander.FlightMode == Lander.FlightModes.MutantAttack)
                            {
                                lander.RadarColour = Color.Magenta;
                            }
                            else
                            {
                                lander.RadarColour = Color.LimeGreen;
                            }
                                
                            lander.RadarSpriteScale = 1f; // Back to normal size too
                        }
                        else
                        {
                            // Set the radar sprite and colour to highlight if player is heading for the lander to pick it up
                            if (RGC.TotalSecondsX32Sine > 0.0)
                            {
                                lander.RadarSprite = this.PickUpRadarSprite;
                                lander.RadarSpriteScale = 0.2f;
                                lander.RadarColour = RGC.Radar.ColourHighLight;
                            }
                            else
                            {
                                // Scale out the radar sprite - making it invisible for an instant each del...
                                lander.RadarSpriteScale = 0.0f;
                            }
                        }

                        // Enabled so store this - this will force the equipocalypse in draw :)
                        EnabledGameEntities.Add(ge);

                        //Could be enabled - but out of visible range - and it makes 
                        //spriteBatch draw down the toilet if we try and draw text on a disabled object.
                        //So if out of visible range for any reason - don't let it make draw scream...
                        if (ge.DistanceToPlayer < RGC.VisualDistance)
                        {
                            VisibleGameEntities.Add(ge);
                        }
                    }
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Allows the game component to draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Draw(GameTime gameTime)
        {
            
            // The gate is the enabled count, but the loop draws only the visible list, which can
            // be empty while enabled landers exist.
            if (EnabledGameEntities.Count > 0)
            {
                // Make sure that the model gets processed correctly by allowing the
                // graphics device to write to and use the depth buffer
                this.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                this.GraphicsDevice.RenderState.DepthBufferEnable = true;
                // Depth and alpha states are set here so the landers draw correctly after other
                // components have changed them. They are not restored afterwards.
                this.GraphicsDevice.RenderState.AlphaBlendEnable = true;

                //Go through the list and call each draws routine.
                foreach (GameEntity ge in VisibleGameEntities)
                {
                    ge.Draw(gameTime);
                }
            }
            base.Draw(gameTime);
        }
    }
}
