using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Labs.Games.RGC.Components;
using Labs.Games.RGC.Components.SpaceBodies;
using Labs.Games.RGC.Entity.Options;
using Labs.Games.RGC.Helper;

namespace Labs.Games.RGC
{
    /// <summary>
    /// The game: creates and registers every component, loads their content, and moves between
    /// the game's states through the screen fader.
    /// </summary>
    public class RailGunCharlie : Game
    {
        /* ------------------------------------------------- */
        #region Member Variables
        public enum GameStates { TitleMenu, Options, HighScores, Playing, Paused, LevelComplete, GameOver };

        private GraphicsDeviceManager graphics;
        private Model debugSphere;
        private GameStates enteredState;
        /// <summary>
        /// Components that update and draw only while a level is played.
        /// </summary>
        private List<GameComponent> gameplayComponents = new List<GameComponent>();
        #endregion
        /* ------------------------------------------------- */
        #region Properties
        public GameStates GameState { get; set; }
        public Random Rnd { get; set; }
        /// <summary>
        /// Entities nearer the player than this are drawn (strictly less).
        /// </summary>
        public float VisualDistance { get; set; }
        /// <summary>
        /// sin(32 × total seconds): flips sign about five times a second, for flashing blips.
        /// </summary>
        public float TotalSecondsX32Sine { get; set; }
        public SpriteFont ScoreFont { get; set; }
        public OptionContainer Options { get; set; }

        /// <summary>
        /// The gamertag of the gamer signed in at player one.
        /// </summary>
        public string GamerTag
        {
            get
            {
                SignedInGamer gamer = Gamer.SignedInGamers[PlayerIndex.One];
                return gamer != null ? gamer.Gamertag : "Player";
            }
        }

        public CameraProcessor CameraProcessor { get; set; }
        public MatrixContainer MatrixContainer { get; set; }
        public SoundManager SoundManager { get; set; }
        public ScoreManager ScoreManager { get; set; }
        public ScreenFader ScreenFader { get; set; }
        public SkyBox SkyBox { get; set; }
        public Star Sun { get; set; }
        public LensFlareComponent LensFlareComponent { get; set; }
        public CharlieShield CharlieShield { get; set; }
        public ShadowRenderer ShadowRenderer { get; set; }
        public SmartBombRenderer SmartBombRenderer { get; set; }
        public NoxinThrustSpriteRenderer NoxinThrustSpriteRenderer { get; set; }
        public NoxinGunRenderer NoxinGunRenderer { get; set; }
        public BeetleRenderer BeetleRenderer { get; set; }
        public BomberRenderer BomberRenderer { get; set; }
        public GyroRenderer GyroRenderer { get; set; }
        public LanderRenderer LanderRenderer { get; set; }
        public MotherShipRenderer MotherShipRenderer { get; set; }
        public PodRenderer PodRenderer { get; set; }
        public RockPillarRenderer RockPillarRenderer { get; set; }
        public RockRenderer RockRenderer { get; set; }
        public SwarmerRenderer NoxinSwarmerRenderer { get; set; }
        public WinkleRenderer WinkleRenderer { get; set; }
        public Planetoid Planet { get; set; }
        public Radar Radar { get; set; }
        public RailGun PlayerRailGun { get; set; }
        public LevelManager LevelManager { get; set; }
        public ExplosionRenderer ExplosionRenderer { get; set; }
        public LaserBoltRenderer NoxinLaserBoltRenderer { get; set; }
        #endregion
        /* ------------------------------------------------- */
        #region Initialisation and Loading
        public RailGunCharlie()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";

            Rnd = new Random();
            VisualDistance = 6000f;
            Options = new OptionContainer("RGC");
        }

        /// <summary>
        /// Creates every component. The planet and the radar come first, because the renderers'
        /// constructors place rocks on the planet and put enemies on the radar. They are added in
        /// update and draw order: the player before the camera, the camera before the matrices,
        /// the sky box drawn first and the score and fader last.
        /// </summary>
        protected override void Initialize()
        {
            Planet = new Planetoid(this);
            Radar = new Radar(this);
            PlayerRailGun = new RailGun(this);
            CameraProcessor = new CameraProcessor(this);
            MatrixContainer = new MatrixContainer(this, CameraProcessor);
            SoundManager = new SoundManager(this);
            LevelManager = new LevelManager(this);
            SkyBox = new SkyBox(this);
            Sun = new Star(this, 1, Vector3.Zero);
            LensFlareComponent = new LensFlareComponent(this);
            ShadowRenderer = new ShadowRenderer(this);
            RockPillarRenderer = new RockPillarRenderer(this, 0, Planet);
            RockRenderer = new RockRenderer(this, 0, Planet);
            PodRenderer = new PodRenderer(this);
            LanderRenderer = new LanderRenderer(this);
            MotherShipRenderer = new MotherShipRenderer(this);
            BomberRenderer = new BomberRenderer(this);
            BeetleRenderer = new BeetleRenderer(this);
            GyroRenderer = new GyroRenderer(this);
            NoxinGunRenderer = new NoxinGunRenderer(this);
            NoxinSwarmerRenderer = new SwarmerRenderer(this, 0, Planet);
            WinkleRenderer = new WinkleRenderer(this, 0, Planet);
            NoxinThrustSpriteRenderer = new NoxinThrustSpriteRenderer(this, Planet);
            NoxinLaserBoltRenderer = new LaserBoltRenderer(this);
            ExplosionRenderer = new ExplosionRenderer(this);
            SmartBombRenderer = new SmartBombRenderer(this);
            CharlieShield = new CharlieShield(this);
            ScoreManager = new ScoreManager(this);
            ScreenFader = new ScreenFader(this);

            // The sun stands far off in space; the star starts disabled and hidden.
            Sun.Position = new Vector3(0f, 100000f, -500000f);
            Sun.Enabled = true;
            Sun.Visible = true;

            gameplayComponents.AddRange(new GameComponent[] {
                PlayerRailGun, Planet, ShadowRenderer, RockPillarRenderer, RockRenderer, PodRenderer,
                LanderRenderer, MotherShipRenderer, BomberRenderer, BeetleRenderer, GyroRenderer,
                NoxinGunRenderer, NoxinSwarmerRenderer, WinkleRenderer, NoxinThrustSpriteRenderer,
                NoxinLaserBoltRenderer, ExplosionRenderer, SmartBombRenderer, CharlieShield, Radar,
                LevelManager, ScoreManager });

            Components.Add(PlayerRailGun);
            Components.Add(CameraProcessor);
            Components.Add(MatrixContainer);
            Components.Add(SoundManager);
            Components.Add(SkyBox);
            Components.Add(Sun);
            Components.Add(Planet);
            Components.Add(ShadowRenderer);
            Components.Add(RockPillarRenderer);
            Components.Add(RockRenderer);
            Components.Add(PodRenderer);
            Components.Add(LanderRenderer);
            Components.Add(MotherShipRenderer);
            Components.Add(BomberRenderer);
            Components.Add(BeetleRenderer);
            Components.Add(GyroRenderer);
            Components.Add(NoxinGunRenderer);
            Components.Add(NoxinSwarmerRenderer);
            Components.Add(WinkleRenderer);
            Components.Add(NoxinThrustSpriteRenderer);
            Components.Add(NoxinLaserBoltRenderer);
            Components.Add(ExplosionRenderer);
            Components.Add(SmartBombRenderer);
            Components.Add(CharlieShield);
            Components.Add(LensFlareComponent);
            Components.Add(Radar);
            Components.Add(LevelManager);
            Components.Add(ScoreManager);
            Components.Add(ScreenFader);

            base.Initialize();
        }

        /// <summary>
        /// Loads the game's own content and sets up each component's models and pools.
        /// </summary>
        protected override void LoadContent()
        {
            ScoreFont = Content.Load<SpriteFont>("Fonts/ScoreFont");

            SoundManager.SetUpGameComponents();
            Planet.SetUpGameComponents();
            SkyBox.SetUpGameComponents();
            CharlieShield.SetUpGameComponents();
            ShadowRenderer.SetUpGameComponents();
            SmartBombRenderer.SetUpGameComponents();
            NoxinThrustSpriteRenderer.SetUpGameComponents();
            NoxinGunRenderer.SetUpGameComponents();
            NoxinLaserBoltRenderer.SetUpGameComponents();
            ExplosionRenderer.SetUpGameComponents();
            PlayerRailGun.SetUpGameComponents();
            Radar.SetUpGameComponents();
            RockPillarRenderer.SetUpGameComponents();
            RockRenderer.SetUpGameComponents();

            BeetleRenderer.AssociatedPlanetoid = Planet;
            BeetleRenderer.DefaultRadarSprite = Content.Load<Texture2D>("Sprites/Radar/radar_beetle");
            BeetleRenderer.BeetleBody = Content.Load<Model>("FBX/NoxinBeetle/body");
            BeetleRenderer.BeetleLeg = Content.Load<Model>("FBX/NoxinBeetle/leg");
            BeetleRenderer.BeetleGun = Content.Load<Model>("FBX/NoxinBeetle/gun");
            BeetleRenderer.ThrustModel = Content.Load<Model>("FBX/Noxin/Thruster/thrust");

            BomberRenderer.AssociatedPlanetoid = Planet;
            BomberRenderer.DefaultRadarSprite = Content.Load<Texture2D>("Sprites/Radar/radar_bomber");
            BomberRenderer.SetUpGameComponents();

            GyroRenderer.AssociatedPlanetoid = Planet;
            GyroRenderer.DefaultRadarSprite = Content.Load<Texture2D>("Sprites/Radar/radar_gyro");
            GyroRenderer.SetUpGameComponents();

            LanderRenderer.AssociatedPlanetoid = Planet;
            LanderRenderer.DefaultRadarSprite = Content.Load<Texture2D>("Sprites/Radar/radar_lander");

            MotherShipRenderer.SetUpGameComponents();

            PodRenderer.AssociatedPlanetoid = Planet;
            PodRenderer.DefaultRadarSprite = Content.Load<Texture2D>("Sprites/Radar/radar_pod");
            PodRenderer.MercilessModel = Content.Load<Model>("FBX/Merciless/merciless");
            PodRenderer.MercilessThrustModel = Content.Load<Model>("FBX/Merciless/thrust");
            PodRenderer.SetUpGameComponents();

            NewGame();
        }
        #endregion
        /* ------------------------------------------------- */
        #region Game States
        /// <summary>
        /// Fades the screen up; the fader switches to the new state once it is covered.
        /// </summary>
        public void ChangeGameState(GameStates state)
        {
            ScreenFader.Colour = Color.Black;
            ScreenFader.FadeDuration = 0.5;
            ScreenFader.GameStateOnFade = state;
            ScreenFader.FadeUp = true;
        }

        /// <summary>
        /// A new game from level 1.
        /// </summary>
        public void NewGame()
        {
            LevelManager.PodsSaved = 0;
            LevelManager.StartLevel(1);
            PlayerRailGun.NewGame();
            GameState = GameStates.Playing;
        }

        /// <summary>
        /// The player's last life is gone.
        /// </summary>
        public void GameOver()
        {
            ChangeGameState(GameStates.GameOver);
        }

        /// <summary>
        /// Runs what a state needs once on entering it, then fades the screen back down.
        /// </summary>
        private void EnterGameState(GameStates state)
        {
            enteredState = state;
            ScreenFader.FadeUp = false;
            if (state == GameStates.LevelComplete)
            {
                LevelManager.StartLevel(LevelManager.Level + 1);
                PlayerRailGun.NewLevel();
                GameState = GameStates.Playing;
            }
            bool playing = GameState == GameStates.Playing;
            foreach (GameComponent component in gameplayComponents)
            {
                component.Enabled = playing;
                DrawableGameComponent drawable = component as DrawableGameComponent;
                if (drawable != null)
                {
                    drawable.Visible = playing || GameState == GameStates.Paused;
                }
            }
        }
        #endregion
        /* ------------------------------------------------- */
        #region Update and Draw
        protected override void Update(GameTime gameTime)
        {
            TotalSecondsX32Sine = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 32.0);
            while (GameState != enteredState)
            {
                EnterGameState(GameState);
            }
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }

        /// <summary>
        /// Lights a model's effect by the planet's sky, from the sun's side.
        /// </summary>
        public void AdjustBasicEffectLights(BasicEffect effect)
        {
            effect.LightingEnabled = true;
            effect.DirectionalLight0.Enabled = true;
            effect.DirectionalLight0.Direction = Vector3.Normalize(Planet.Position - Sun.Position);
            effect.DirectionalLight0.DiffuseColor = new Vector3(Planet.SkyColourVivid.X, Planet.SkyColourVivid.Y, Planet.SkyColourVivid.Z);
            effect.AmbientLightColor = new Vector3(Planet.SkyColour.X, Planet.SkyColour.Y, Planet.SkyColour.Z) * 0.25f;
        }

        /// <summary>
        /// Draws a sphere of the bounding sphere's size where it stands, for collision debugging.
        /// </summary>
        public void DrawDebugSphere(BoundingSphere sphere)
        {
            if (debugSphere == null)
            {
                debugSphere = Content.Load<Model>("FBX/Debug/sphere");
            }
            Render.DrawModel(this, debugSphere, Matrix.CreateScale(sphere.Radius) * Matrix.CreateTranslation(sphere.Center), sphere.Center);
        }
        #endregion
    }
}
