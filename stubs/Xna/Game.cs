// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): Game, components, services, GameTime, GraphicsDeviceManager.
// Run() has no window and no wall-clock waits: it plays the input script from Console.In frame by
// frame, each frame 1/60 s of game time, and prints the "shot" frames (see FrameRecorder).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public interface IGameComponent { void Initialize(); }

    public interface IUpdateable
    {
        bool Enabled { get; }
        int UpdateOrder { get; }
        event EventHandler EnabledChanged;
        event EventHandler UpdateOrderChanged;
        void Update(GameTime gameTime);
    }

    public interface IDrawable
    {
        bool Visible { get; }
        int DrawOrder { get; }
        event EventHandler VisibleChanged;
        event EventHandler DrawOrderChanged;
        void Draw(GameTime gameTime);
    }

    public interface IGraphicsDeviceManager { void CreateDevice(); }

    public class GameTime
    {
        public GameTime() { }
        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
            : this(totalRealTime, elapsedRealTime, totalGameTime, elapsedGameTime, false) { }
        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime, bool isRunningSlowly)
        {
            TotalRealTime = totalRealTime; ElapsedRealTime = elapsedRealTime;
            TotalGameTime = totalGameTime; ElapsedGameTime = elapsedGameTime; IsRunningSlowly = isRunningSlowly;
        }
        public TimeSpan TotalRealTime { get; private set; }
        public TimeSpan ElapsedRealTime { get; private set; }
        public TimeSpan TotalGameTime { get; private set; }
        public TimeSpan ElapsedGameTime { get; private set; }
        public bool IsRunningSlowly { get; private set; }
    }

    public class GameServiceContainer : IServiceProvider
    {
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        public void AddService(Type type, object provider) { services.Add(type, provider); }
        public object GetService(Type type) { object o; return services.TryGetValue(type, out o) ? o : null; }
    }

    public class GameComponentCollection : IEnumerable<IGameComponent>
    {
        readonly List<IGameComponent> items = new List<IGameComponent>();
        internal Action<IGameComponent> Added;
        public int Count { get { return items.Count; } }
        public IGameComponent this[int index] { get { return items[index]; } }
        public void Add(IGameComponent item)
        {
            // A component added twice is stored twice here, while XNA throws ArgumentException for
            // the same component added again.
            items.Add(item);
            if (Added != null) Added(item);
        }
        public bool Remove(IGameComponent item) { return items.Remove(item); }
        public bool Contains(IGameComponent item) { return items.Contains(item); }
        public IEnumerator<IGameComponent> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class GameWindow
    {
        public string Title { get; set; }
    }

    public class Game : IDisposable
    {
        // XNA's fixed step: 166667 ticks (1/60 s rounded to a tick); totals are frame count x step.
        static readonly TimeSpan Step = TimeSpan.FromTicks(166667);
        bool exitRequested, componentsInitialized;
        readonly HashSet<IGameComponent> initialized = new HashSet<IGameComponent>();

        public Game()
        {
            Services = new GameServiceContainer();
            Components = new GameComponentCollection();
            Components.Added = c => { if (componentsInitialized) InitializeComponent(c); };
            Content = new ContentManager(Services);
            Window = new GameWindow();
        }

        public GameComponentCollection Components { get; private set; }
        public GameServiceContainer Services { get; private set; }
        public ContentManager Content { get; set; }
        public GameWindow Window { get; private set; }
        public bool IsMouseVisible { get; set; }

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                // With no IGraphicsDeviceService registered, this returns null here; XNA throws
                // InvalidOperationException instead.
                IGraphicsDeviceService s = (IGraphicsDeviceService)Services.GetService(typeof(IGraphicsDeviceService));
                return s == null ? null : s.GraphicsDevice;
            }
        }

        public void Exit() { exitRequested = true; }

        public void Run()
        {
            List<InputScript.Frame> frames = InputScript.Read(Console.In);
            IGraphicsDeviceManager gdm = (IGraphicsDeviceManager)Services.GetService(typeof(IGraphicsDeviceManager));
            if (gdm != null) gdm.CreateDevice();
            FrameRecorder.Reset();
            exitRequested = false;
            Initialize();
            long frame = 0;
            foreach (InputScript.Frame f in frames)
            {
                GamePad.Held = f.Held;
                frame++;
                TimeSpan total = TimeSpan.FromTicks(Step.Ticks * frame);
                GameTime time = new GameTime(total, Step, total, Step);
                Update(time);
                FrameRecorder.BeginDraw();
                Draw(time);
                if (f.Shot) FrameRecorder.PrintShot(frame, Console.Out);
                if (exitRequested) break;
            }
            GamePad.Held = 0;
            UnloadContent();
        }

        void InitializeComponent(IGameComponent c)
        {
            if (initialized.Add(c)) c.Initialize();
        }

        protected virtual void Initialize()
        {
            for (int i = 0; i < Components.Count; i++) InitializeComponent(Components[i]);
            componentsInitialized = true;
            LoadContent();
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (IUpdateable u in Components.OfType<IUpdateable>().Where(c => c.Enabled).OrderBy(c => c.UpdateOrder).ToList())
                u.Update(gameTime);
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (IDrawable d in Components.OfType<IDrawable>().Where(c => c.Visible).OrderBy(c => c.DrawOrder).ToList())
                d.Draw(gameTime);
        }

        public void Dispose() { Dispose(true); }

        protected virtual void Dispose(bool disposing)
        {
            foreach (IDisposable d in Components.OfType<IDisposable>().ToList()) d.Dispose();
        }
    }

    public class GameComponent : IGameComponent, IUpdateable, IDisposable
    {
        bool enabled = true;
        int updateOrder;

        public GameComponent(Game game) { Game = game; }

        public Game Game { get; private set; }
        public event EventHandler EnabledChanged;
        public event EventHandler UpdateOrderChanged;

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value) return;
                enabled = value;
                if (EnabledChanged != null) EnabledChanged(this, EventArgs.Empty);
            }
        }

        public int UpdateOrder
        {
            get { return updateOrder; }
            set
            {
                if (updateOrder == value) return;
                updateOrder = value;
                if (UpdateOrderChanged != null) UpdateOrderChanged(this, EventArgs.Empty);
            }
        }

        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }
        public void Dispose() { Dispose(true); }
        /// <summary>
        /// This is empty here; XNA's version also takes the component out of Game.Components and
        /// raises its Disposed event.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }

    public class DrawableGameComponent : GameComponent, IDrawable
    {
        bool visible = true, contentLoaded;
        int drawOrder;

        public DrawableGameComponent(Game game) : base(game) { }

        public event EventHandler VisibleChanged;
        public event EventHandler DrawOrderChanged;
        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value) return;
                visible = value;
                if (VisibleChanged != null) VisibleChanged(this, EventArgs.Empty);
            }
        }

        public int DrawOrder
        {
            get { return drawOrder; }
            set
            {
                if (drawOrder == value) return;
                drawOrder = value;
                if (DrawOrderChanged != null) DrawOrderChanged(this, EventArgs.Empty);
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // With no device yet, LoadContent is skipped for good here, and a missing
            // IGraphicsDeviceService raises no error; XNA throws when that service is missing, and
            // otherwise hooks device creation so content loads once the device exists.
            if (!contentLoaded && GraphicsDevice != null)
            {
                contentLoaded = true;
                LoadContent();
            }
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        public virtual void Draw(GameTime gameTime) { }

        protected override void Dispose(bool disposing)
        {
            if (contentLoaded) { contentLoaded = false; UnloadContent(); }
            base.Dispose(disposing);
        }
    }

    public class GraphicsDeviceManager : IGraphicsDeviceService, IGraphicsDeviceManager, IDisposable
    {
        readonly Game game;

        public GraphicsDeviceManager(Game game)
        {
            this.game = game;
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
            game.Services.AddService(typeof(IGraphicsDeviceManager), this);
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool PreferMultiSampling { get; set; }
        public bool IsFullScreen { get; set; }

        public void CreateDevice()
        {
            GraphicsDevice = new GraphicsDevice();
            ApplyChanges();
        }

        public void ApplyChanges()
        {
            if (GraphicsDevice != null)
                GraphicsDevice.Reset(PreferredBackBufferWidth, PreferredBackBufferHeight, IsFullScreen,
                    PreferMultiSampling ? MultiSampleType.FourSamples : MultiSampleType.None);
        }

        /// <summary>
        /// This is empty here, while XNA's manager disposes the GraphicsDevice it created.
        /// </summary>
        public void Dispose() { }
    }

    // What a "shot" prints: the strings drawn in the shot frame and the cues played since the last shot.
    internal static class FrameRecorder
    {
        static readonly List<string> strings = new List<string>();
        static readonly List<string> cues = new List<string>();

        public static void Reset() { strings.Clear(); cues.Clear(); }
        public static void BeginDraw() { strings.Clear(); }
        public static void Cue(string name) { cues.Add(name); }

        public static void String(string text, Vector2 position)
        {
            int x = (int)Math.Round(position.X, MidpointRounding.AwayFromZero);
            int y = (int)Math.Round(position.Y, MidpointRounding.AwayFromZero);
            strings.Add("[" + x + "," + y + "] " + (text ?? "").Replace("\r\n", "\\n").Replace("\n", "\\n"));
        }

        public static void PrintShot(long frame, System.IO.TextWriter output)
        {
            output.WriteLine("== shot frame " + frame + " ==");
            foreach (string s in strings) output.WriteLine(s);
            output.WriteLine("cues: " + (cues.Count == 0 ? "none" : string.Join(", ", cues)));
            cues.Clear();
        }
    }
}
