using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Labs.Games.RGC.Components;
using Labs.Games.RGC.Components.SpaceBodies;
using Labs.Games.RGC.Entity.HighScore;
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

        /// <summary>
        /// The camera's field of view, in degrees, at the ends of the ViewingAngle option.
        /// </summary>
        private static float MIN_FIELD_OF_VIEW = 30f;
        private static float MAX_FIELD_OF_VIEW = 60f;

        private GraphicsDeviceManager graphics;
        private Model debugSphere;
        private GameStates enteredState;
        /// <summary>
        /// Where leaving the options screen returns: the title menu or the pause menu.
        /// </summary>
        private GameStates optionsReturnState;
        private GamePadState previousGamePadState;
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
        public HighScoreContainer HighScores { get; set; }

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
        /// <summary>
        /// The menu shown in every state but play.
        /// </summary>
        public MenuComponent Menu { get; set; }
        /// <summary>
        /// The storage device that options and high scores load from and save to.
        /// </summary>
        public StorageDeviceComponent Storage { get; set; }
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
            HighScores = new HighScoreContainer(this);
        }

        /// <summary>
        /// Creates every component. The planet and the radar come first, because the renderers'
        /// constructors place rocks on the planet and put enemies on the radar. They are added in
        /// update and draw order: the player before the camera, the camera before the matrices,
        /// and the score and fader last; only the sky box is drawn before all of them.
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
            Menu = new MenuComponent(this);
            Storage = new StorageDeviceComponent(this);
            Storage.DeviceSelected += StorageDeviceSelected;

            // The sun stands far off in space; the star starts disabled and hidden.
            Sun.Position = new Vector3(0f, 100000f, -500000f);
            Sun.Enabled = true;
            Sun.Visible = true;
            // The sky box writes no depth and covers whatever was drawn before it.
            SkyBox.DrawOrder = -1;

            gameplayComponents.AddRange(new GameComponent[] {
                PlayerRailGun, Planet, ShadowRenderer, RockPillarRenderer, RockRenderer, PodRenderer,
                LanderRenderer, MotherShipRenderer, BomberRenderer, BeetleRenderer, GyroRenderer,
                NoxinGunRenderer, NoxinSwarmerRenderer, WinkleRenderer, NoxinThrustSpriteRenderer,
                NoxinLaserBoltRenderer, ExplosionRenderer, SmartBombRenderer, CharlieShield, Radar,
                LevelManager, ScoreManager });

            Components.Add(new GamerServicesComponent(this));
            Components.Add(Storage);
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
            Components.Add(Menu);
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

            ApplyOptions();
            EnterGameState(GameStates.TitleMenu);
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
        /// Called when the player loses the last life: a score that makes the high-score table
        /// goes in and is saved, then the table shows with it marked. A lower score leaves the
        /// table as it was.
        /// </summary>
        public void GameOver()
        {
            if (GameState != GameStates.Playing || (ScreenFader.FadeUp && ScreenFader.GameStateOnFade == GameStates.GameOver))
                return;

            List<HighScore> table = HighScores.HighScores;
            HighScore entry = new HighScore(ScoreManager.Score, GamerTag, LevelManager.Level);
            if (entry.CompareTo(table[table.Count - 1]) < 0)
            {
                HighScores.InsertHighScore();
                if (Storage.Device != null)
                    StorageManager.SaveHighScores(Storage.Device, HighScores);
            }
            else
            {
                HighScores.LastInserted = null;
            }
            ChangeGameState(GameStates.GameOver);
        }

        /// <summary>
        /// Runs what a state needs once on entering it, then fades the screen back down. Play
        /// entered from the title menu starts a new game; from the pause menu it resumes.
        /// </summary>
        private void EnterGameState(GameStates state)
        {
            GameStates previous = enteredState;
            enteredState = state;
            ScreenFader.FadeUp = false;
            if (state == GameStates.LevelComplete)
            {
                LevelManager.StartLevel(LevelManager.Level + 1);
                PlayerRailGun.NewLevel();
                GameState = GameStates.Playing;
            }
            else if (state == GameStates.Playing && previous == GameStates.TitleMenu)
            {
                NewGame();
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
            Menu.Enabled = !playing;
            Menu.Visible = !playing;
            if (!playing)
            {
                GamePad.SetVibration(PlayerIndex.One, 0f, 0f);
            }
            ShowMenu(GameState);
        }

        /// <summary>
        /// Fills the menu for a state's screen.
        /// </summary>
        private void ShowMenu(GameStates state)
        {
            List<MenuItem> items = new List<MenuItem>();
            switch (state)
            {
                case GameStates.TitleMenu:
                    items.Add(new MenuItem("Play", PlayChosen));
                    items.Add(new MenuItem("Options", OptionsChosen));
                    items.Add(new MenuItem("High Scores", HighScoresChosen));
                    items.Add(new MenuItem("Exit", ExitChosen));
                    Menu.Show("RAIL GUN CHARLIE", items, null, null);
                    break;
                case GameStates.Paused:
                    items.Add(new MenuItem("Resume", PlayChosen));
                    items.Add(new MenuItem("Options", OptionsChosen));
                    items.Add(new MenuItem("Quit", TitleMenuChosen));
                    Menu.Show("PAUSED", items, PlayChosen, null);
                    break;
                case GameStates.Options:
                    foreach (Option option in Options.AvailableOptions)
                    {
                        items.Add(CreateOptionItem(option));
                    }
                    Menu.Show("OPTIONS", items, OptionsLeft, null);
                    break;
                case GameStates.HighScores:
                    items.Add(new MenuItem("Back", TitleMenuChosen));
                    Menu.Show("HIGH SCORES", items, TitleMenuChosen, HighScores);
                    break;
                case GameStates.GameOver:
                    items.Add(new MenuItem("Continue", TitleMenuChosen));
                    Menu.Show("GAME OVER", items, TitleMenuChosen, HighScores);
                    break;
            }
        }
        #endregion
        /* ------------------------------------------------- */
        #region Menu Choices
        private void PlayChosen()
        {
            ChangeGameState(GameStates.Playing);
        }

        private void OptionsChosen()
        {
            optionsReturnState = GameState;
            ChangeGameState(GameStates.Options);
        }

        private void HighScoresChosen()
        {
            ChangeGameState(GameStates.HighScores);
        }

        private void TitleMenuChosen()
        {
            ChangeGameState(GameStates.TitleMenu);
        }

        private void ExitChosen()
        {
            Exit();
        }

        /// <summary>
        /// Saves the options and returns to the menu the options screen was opened from.
        /// </summary>
        private void OptionsLeft()
        {
            if (Storage.Device != null)
                StorageManager.SaveOptions(Storage.Device, Options);
            ChangeGameState(optionsReturnState);
        }
        #endregion
        /* ------------------------------------------------- */
        #region Options
        /// <summary>
        /// A menu item showing an option's title and value. A and right step it up, left steps it
        /// down; from the pause menu an option not adjustable during play is greyed and kept.
        /// </summary>
        private MenuItem CreateOptionItem(Option option)
        {
            MenuItem item = new MenuItem(option.Title, null);
            item.Value = GetOptionText(option);
            item.IsAdjustable = option.IsGamePlayAdjustable || optionsReturnState != GameStates.Paused;
            item.Selected = delegate { StepOption(option, item, 1); };
            item.Increased = delegate { StepOption(option, item, 1); };
            item.Decreased = delegate { StepOption(option, item, -1); };
            return item;
        }

        /// <summary>
        /// Toggles a Boolean option, or steps a Scalar one by 1/ScalarIterations within 0 to 1,
        /// and puts the options into effect.
        /// </summary>
        private void StepOption(Option option, MenuItem item, int direction)
        {
            if (!item.IsAdjustable)
                return;
            if (option.Type == Option.Types.Boolean)
            {
                option.BoolValue = !option.BoolValue;
            }
            else if (option.Type == Option.Types.Scalar)
            {
                option.ScalarValue = MathHelper.Clamp(option.ScalarValue + direction / (float)option.ScalarIterations, 0f, 1f);
            }
            item.Value = GetOptionText(option);
            ApplyOptions();
        }

        /// <summary>
        /// On or Off, a percentage, or for Difficulty its DifficultyScale label.
        /// </summary>
        private string GetOptionText(Option option)
        {
            if (option == Options.Difficulty)
            {
                return Options.DifficultyScale[Math.Min(Options.DifficultyScale.Length - 1, Options.DifficultyStep)];
            }
            switch (option.Type)
            {
                case Option.Types.Boolean:
                    return option.BoolValue ? "On" : "Off";
                case Option.Types.Scalar:
                    return (int)Math.Round(option.ScalarValue * 100f) + "%";
                default:
                    return option.StringValue;
            }
        }

        /// <summary>
        /// Puts the options that act here into effect: music and effect volumes, off when their
        /// switch is off, and the camera's field of view. Difficulty is read by the level manager
        /// at each level's start; Invert, Sensitivity, Vibration and HudLabels by the player and
        /// the radar; BloomOn is kept for the bloom pass.
        /// </summary>
        public void ApplyOptions()
        {
            SoundManager.MusicVolume = Options.MusicOn.BoolValue ? Options.MusicVolume.ScalarValue : 0f;
            SoundManager.SoundFXVolume = Options.SoundFxOn.BoolValue ? Options.SoundFxVolume.ScalarValue : 0f;
            if (SoundManager.Engine != null)
            {
                SoundManager.Engine.GetCategory("Music").SetVolume(SoundManager.MusicVolume);
                SoundManager.Engine.GetCategory("Default").SetVolume(SoundManager.SoundFXVolume);
            }
            MatrixContainer.FieldOfViewAngle = MathHelper.Lerp(MIN_FIELD_OF_VIEW, MAX_FIELD_OF_VIEW, Options.ViewingAngle.ScalarValue);
        }

        /// <summary>
        /// Loads the options and high scores from the chosen device.
        /// </summary>
        private void StorageDeviceSelected(object sender, EventArgs e)
        {
            StorageManager.LoadOptions(Storage.Device, Options);
            StorageManager.LoadHighScores(Storage.Device, HighScores);
            ApplyOptions();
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

            // Start pauses play.
            GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);
            if (GameState == GameStates.Playing && !ScreenFader.FadeUp
                && gamePadState.Buttons.Start == ButtonState.Pressed && previousGamePadState.Buttons.Start == ButtonState.Released)
            {
                ChangeGameState(GameStates.Paused);
            }
            previousGamePadState = gamePadState;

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
