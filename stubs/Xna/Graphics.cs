// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Graphics): device, states, textures, sprites, effects,
// models and vertex data. Nothing is rendered; states are kept so the game can read them back,
// and SpriteBatch.DrawString records its text for the input script's "shot".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    #region Enums
    public enum Blend { Zero = 1, One, SourceColor, InverseSourceColor, SourceAlpha, InverseSourceAlpha, DestinationAlpha, InverseDestinationAlpha, DestinationColor, InverseDestinationColor, SourceAlphaSaturation, BlendFactor = 14, InverseBlendFactor }
    public enum BlendFunction { Add = 1, Subtract, ReverseSubtract, Min, Max }
    public enum BufferUsage { None = 0, WriteOnly = 8, Points = 64 }
    [Flags] public enum ColorWriteChannels { None = 0, Red = 1, Green = 2, Blue = 4, Alpha = 8, All = 15 }
    public enum CullMode { None = 1, CullClockwiseFace, CullCounterClockwiseFace }
    public enum DeviceType { Hardware = 1, Reference, NullReference }
    public enum IndexElementSize { SixteenBits, ThirtyTwoBits }
    public enum MultiSampleType { None, NonMaskable, TwoSamples, ThreeSamples, FourSamples, FiveSamples, SixSamples, SevenSamples, EightSamples }
    public enum PrimitiveType { PointList = 1, LineList, LineStrip, TriangleList, TriangleStrip, TriangleFan }
    [Flags] public enum QueryUsages { None = 0, Filter = 1, PostPixelShaderRendering = 2, VertexTexture = 4, WrapAndMip = 8 }
    public enum ResourceType { DepthStencilBuffer = 1, Texture3DVolume, Texture2D, Texture3D, TextureCube, VertexBuffer, IndexBuffer, RenderTarget }
    public enum SaveStateMode { None, SaveState }
    public enum SpriteBlendMode { None, AlphaBlend, Additive }
    [Flags] public enum SpriteEffects { None = 0, FlipHorizontally = 1, FlipVertically = 256 }
    public enum SpriteSortMode { Deferred, Immediate, Texture, BackToFront, FrontToBack }
    public enum SurfaceFormat { Unknown = -1, Color = 1, Bgr32, Bgra5551, Bgr565, Single, HalfVector4, Vector4, Depth24Stencil8 }
    public enum TextureAddressMode { Wrap = 1, Mirror, Clamp, Border, MirrorOnce }
    [Flags] public enum TextureUsage { None = 0, AutoGenerateMipMap = 1024, Linear = 1073741824, Tiled = -2147483648 }
    public enum VertexElementFormat { Single, Vector2, Vector3, Vector4, Color, Byte4, Short2, Short4, Rgba32, NormalizedShort2, NormalizedShort4, HalfVector2 = 15, HalfVector4, Unused }
    public enum VertexElementMethod { Default, UV = 4, LookUp, LookUpPresampled }
    public enum VertexElementUsage { Position, BlendWeight, BlendIndices, Normal, PointSize, TextureCoordinate, Tangent, Binormal, TessellateFactor, Color = 10, Fog, Depth, Sample }
    #endregion

    public struct Color : IEquatable<Color>
    {
        public byte R, G, B, A;

        public Color(byte r, byte g, byte b) { R = r; G = g; B = b; A = 255; }
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public Color(float r, float g, float b, float a) { R = ToByte(r); G = ToByte(g); B = ToByte(b); A = ToByte(a); }
        public Color(Vector3 v) : this(v.X, v.Y, v.Z, 1f) { }
        public Color(Vector4 v) : this(v.X, v.Y, v.Z, v.W) { }
        public Color(Color rgb, byte a) { R = rgb.R; G = rgb.G; B = rgb.B; A = a; }

        static byte ToByte(float f) { return (byte)Math.Round(MathHelper.Clamp(f, 0f, 1f) * 255f); }

        public Vector4 ToVector4() { return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f); }

        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color Green { get { return new Color(0, 128, 0); } }
        public static Color Blue { get { return new Color(0, 0, 255); } }
        public static Color Yellow { get { return new Color(255, 255, 0); } }
        public static Color LimeGreen { get { return new Color(50, 205, 50); } }
        public static Color Magenta { get { return new Color(255, 0, 255); } }
        public static Color Cyan { get { return new Color(0, 255, 255); } }
        public static Color Orange { get { return new Color(255, 165, 0); } }
        public static Color Gray { get { return new Color(128, 128, 128); } }
        public static Color DarkGray { get { return new Color(169, 169, 169); } }
        public static Color LightGray { get { return new Color(211, 211, 211); } }
        public static Color CornflowerBlue { get { return new Color(100, 149, 237); } }
        public static Color TransparentBlack { get { return new Color(0, 0, 0, 0); } }
        public static Color TransparentWhite { get { return new Color(255, 255, 255, 0); } }

        public static bool operator ==(Color a, Color b) { return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }
        public bool Equals(Color o) { return this == o; }
        public override bool Equals(object obj) { return obj is Color c && this == c; }
        public override int GetHashCode() { return (R << 24) | (G << 16) | (B << 8) | A; }
        public override string ToString() { return "{R:" + R + " G:" + G + " B:" + B + " A:" + A + "}"; }
    }

    public interface IGraphicsDeviceService { GraphicsDevice GraphicsDevice { get; } }

    #region Device and states
    public class RenderState
    {
        public bool AlphaBlendEnable { get; set; }
        public bool AlphaTestEnable { get; set; }
        public bool DepthBufferEnable { get; set; } = true;
        public bool DepthBufferWriteEnable { get; set; } = true;
        public CullMode CullMode { get; set; } = CullMode.CullCounterClockwiseFace;
        public ColorWriteChannels ColorWriteChannels { get; set; } = ColorWriteChannels.All;
        public Blend SourceBlend { get; set; } = Blend.One;
        public Blend DestinationBlend { get; set; } = Blend.Zero;
        public Blend AlphaSourceBlend { get; set; } = Blend.One;
        public Blend AlphaDestinationBlend { get; set; } = Blend.Zero;
        public BlendFunction BlendFunction { get; set; } = BlendFunction.Add;

        internal RenderState Clone() { return (RenderState)MemberwiseClone(); }
        internal void CopyFrom(RenderState s)
        {
            foreach (var p in typeof(RenderState).GetProperties()) p.SetValue(this, p.GetValue(s));
        }
    }

    public class SamplerState
    {
        public TextureAddressMode AddressU { get; set; } = TextureAddressMode.Wrap;
        public TextureAddressMode AddressV { get; set; } = TextureAddressMode.Wrap;
    }

    public class SamplerStateCollection
    {
        readonly SamplerState[] states = new SamplerState[16];
        internal SamplerStateCollection() { for (int i = 0; i < states.Length; i++) states[i] = new SamplerState(); }
        public SamplerState this[int index] { get { return states[index]; } }
    }

    public struct Viewport
    {
        public int X, Y, Width, Height;
        public float MinDepth, MaxDepth;

        public float AspectRatio { get { return Height == 0 ? 0f : (float)Width / Height; } }

        // Pixel coordinates, origin top left and y down; z is depth in MinDepth..MaxDepth.
        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Vector4 v = Vector4.Transform(new Vector4(source, 1f), world * view * projection);
            v /= v.W;
            return new Vector3((v.X + 1f) * 0.5f * Width + X, (1f - v.Y) * 0.5f * Height + Y, v.Z * (MaxDepth - MinDepth) + MinDepth);
        }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; } = SurfaceFormat.Color;
        public bool IsFullScreen { get; set; }
        public MultiSampleType MultiSampleType { get; set; }
        public int MultiSampleQuality { get; set; }
    }

    public class DisplayMode
    {
        internal DisplayMode(int w, int h) { Width = w; Height = h; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public SurfaceFormat Format { get { return SurfaceFormat.Bgr32; } }
        public float AspectRatio { get { return (float)Width / Height; } }
    }

    public class VertexStream
    {
        public VertexBuffer VertexBuffer { get; private set; }
        public int OffsetInBytes { get; private set; }
        public int VertexStride { get; private set; }
        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride)
        {
            VertexBuffer = vb; OffsetInBytes = offsetInBytes; VertexStride = vertexStride;
        }
    }

    public class VertexStreamCollection
    {
        readonly VertexStream[] streams = { new VertexStream(), new VertexStream(), new VertexStream(), new VertexStream() };
        internal VertexStreamCollection() { }
        public VertexStream this[int index] { get { return streams[index]; } }
    }

    public class GraphicsDevice
    {
        readonly RenderTarget[] targets = new RenderTarget[4];

        internal GraphicsDevice()
        {
            RenderState = new RenderState();
            SamplerStates = new SamplerStateCollection();
            Vertices = new VertexStreamCollection();
            PresentationParameters = new PresentationParameters();
            Reset(800, 600, false, MultiSampleType.None);
        }

        internal void Reset(int width, int height, bool fullScreen, MultiSampleType multiSample)
        {
            PresentationParameters.BackBufferWidth = width;
            PresentationParameters.BackBufferHeight = height;
            PresentationParameters.IsFullScreen = fullScreen;
            PresentationParameters.MultiSampleType = multiSample;
            Viewport = new Viewport { X = 0, Y = 0, Width = width, Height = height, MinDepth = 0f, MaxDepth = 1f };
        }

        public RenderState RenderState { get; private set; }
        public SamplerStateCollection SamplerStates { get; private set; }
        public Viewport Viewport { get; set; }
        public PresentationParameters PresentationParameters { get; private set; }
        public DisplayMode DisplayMode { get { return GraphicsAdapter.DefaultAdapter.CurrentDisplayMode; } }
        public GraphicsDeviceCapabilities GraphicsDeviceCapabilities { get { return GraphicsAdapter.DefaultAdapter.GetCapabilities(DeviceType.Hardware); } }
        public VertexDeclaration VertexDeclaration { get; set; }
        public VertexStreamCollection Vertices { get; private set; }
        public IndexBuffer Indices { get; set; }

        public void SetRenderTarget(int index, RenderTarget2D target)
        {
            targets[index] = target;
            if (index != 0) return;
            int w = target != null ? target.Width : PresentationParameters.BackBufferWidth;
            int h = target != null ? target.Height : PresentationParameters.BackBufferHeight;
            Viewport = new Viewport { Width = w, Height = h, MinDepth = 0f, MaxDepth = 1f };
        }

        public void Clear(Color color) { }
        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct { }
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount) { }
    }

    public class GraphicsDeviceCapabilities
    {
        public struct TextureCaps
        {
            public bool RequiresPower2 { get { return false; } }
            public bool RequiresSquareOnly { get { return false; } }
        }
        internal GraphicsDeviceCapabilities() { }
        /// <summary>
        /// These capabilities are fixed here: textures need not be powers of two or square, and may
        /// be up to 4096 px on a side; XNA reports the real card's limits.
        /// </summary>
        public TextureCaps TextureCapabilities { get { return new TextureCaps(); } }
        public int MaxTextureWidth { get { return 4096; } }
        public int MaxTextureHeight { get { return 4096; } }
    }

    public class GraphicsAdapter
    {
        static readonly GraphicsAdapter defaultAdapter = new GraphicsAdapter();
        GraphicsAdapter() { }
        public static GraphicsAdapter DefaultAdapter { get { return defaultAdapter; } }
        /// <summary>
        /// The mode is always 1280 by 1024 here, whatever the screen; XNA reports the monitor's
        /// current mode.
        /// </summary>
        public DisplayMode CurrentDisplayMode { get { return new DisplayMode(1280, 1024); } }
        /// <summary>
        /// Every format and multisample query answers true here, while XNA asks the driver, which
        /// can refuse.
        /// </summary>
        public bool CheckDeviceFormat(DeviceType deviceType, SurfaceFormat adapterFormat, TextureUsage usage, QueryUsages queryUsages, ResourceType resourceType, SurfaceFormat checkFormat) { return true; }
        public bool CheckDeviceMultiSampleType(DeviceType deviceType, SurfaceFormat surfaceFormat, bool isFullScreen, MultiSampleType sampleType) { return true; }
        public GraphicsDeviceCapabilities GetCapabilities(DeviceType deviceType) { return new GraphicsDeviceCapabilities(); }
    }
    #endregion

    #region Textures and render targets
    public abstract class Texture
    {
        internal Texture(GraphicsDevice device) { GraphicsDevice = device; }
        public GraphicsDevice GraphicsDevice { get; private set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height) : base(graphicsDevice) { Width = width; Height = height; }
        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public abstract class RenderTarget
    {
        internal RenderTarget(GraphicsDevice device, int width, int height) { GraphicsDevice = device; Width = width; Height = height; }
        public GraphicsDevice GraphicsDevice { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public class RenderTarget2D : RenderTarget
    {
        Texture2D texture;
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality)
            : base(graphicsDevice, width, height) { }
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height) { }
        public Texture2D GetTexture() { return texture ?? (texture = new Texture2D(GraphicsDevice, Width, Height)); }
    }
    #endregion

    #region Sprites
    public class SpriteFont
    {
        internal SpriteFont() { }
        public int LineSpacing { get { return 20; } }

        // A fixed-width font: each character is 10 px wide and each line 20 px high.
        public Vector2 MeasureString(string text)
        {
            // Any character is measured here; XNA throws ArgumentException for a character the
            // font lacks unless DefaultCharacter is set.
            string[] lines = (text ?? "").Replace("\r\n", "\n").Split('\n');
            int longest = 0;
            foreach (string l in lines) longest = Math.Max(longest, l.Length);
            return new Vector2(longest * 10, lines.Length * 20);
        }
    }

    public class SpriteBatch
    {
        RenderState saved;

        public SpriteBatch(GraphicsDevice graphicsDevice) { GraphicsDevice = graphicsDevice; }
        public GraphicsDevice GraphicsDevice { get; private set; }

        public void Begin() { Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None); }

        // SaveState puts the device's render states back at End; None leaves the sprite states set.
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            // Calling Begin twice without End, or End without Begin, raises no error here, while
            // XNA throws InvalidOperationException; sampler state 0 is also left untouched,
            // whereas XNA's sprite batch sets its address modes to Clamp.
            RenderState rs = GraphicsDevice.RenderState;
            saved = stateMode == SaveStateMode.SaveState ? rs.Clone() : null;
            rs.CullMode = CullMode.CullCounterClockwiseFace;
            rs.DepthBufferEnable = false;
            rs.AlphaBlendEnable = blendMode != SpriteBlendMode.None;
            rs.SourceBlend = Blend.SourceAlpha;
            rs.DestinationBlend = blendMode == SpriteBlendMode.Additive ? Blend.One : Blend.InverseSourceAlpha;
            rs.AlphaTestEnable = true;
        }

        public void End()
        {
            if (saved != null) GraphicsDevice.RenderState.CopyFrom(saved);
            saved = null;
        }

        public void Draw(Texture2D texture, Vector2 position, Color color) { }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color) { }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) { }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth) { }

        /// <summary>
        /// A null font or null text is accepted here, and null text is recorded as empty; XNA
        /// throws ArgumentNullException, and also throws when drawing outside Begin and End.
        /// </summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color) { FrameRecorder.String(text, position); }
        /// <summary>
        /// Only the text and the raw position are recorded, so origin, scale and rotation do not
        /// move the recorded point, though XNA places the text's origin at that position.
        /// </summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            FrameRecorder.String(text, position);
        }
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            FrameRecorder.String(text, position);
        }
    }
    #endregion

    #region Effects
    public class EffectPool { }

    public class EffectParameter
    {
        object value;
        internal EffectParameter(string name) { Name = name; }
        public string Name { get; private set; }

        public void SetValue(bool v) { value = v; }
        public void SetValue(int v) { value = v; }
        public void SetValue(float v) { value = v; }
        public void SetValue(Matrix v) { value = v; }
        public void SetValue(Matrix[] v) { value = v; }
        public void SetValue(Vector2 v) { value = v; }
        public void SetValue(Vector3 v) { value = v; }
        public void SetValue(Vector4 v) { value = v; }
        public void SetValue(Texture v) { value = v; }

    }

    // Answers any name: the parameter is made on first use and kept.
    public class EffectParameterCollection
    {
        readonly Dictionary<string, EffectParameter> items = new Dictionary<string, EffectParameter>();
        internal EffectParameterCollection() { }
        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter p;
                // XNA returns null for a name the effect does not declare, so code that checks the
                // result for null takes the other branch here.
                if (!items.TryGetValue(name, out p)) items[name] = p = new EffectParameter(name);
                return p;
            }
        }
    }

    public class EffectPass
    {
        internal EffectPass(string name) { Name = name; }
        public string Name { get; private set; }
        public void Begin() { }
        public void End() { }
    }

    public class EffectPassCollection : IEnumerable<EffectPass>
    {
        /// <summary>
        /// Every technique has exactly one pass here, while in XNA the passes and their names come
        /// from the effect file.
        /// </summary>
        readonly List<EffectPass> passes = new List<EffectPass> { new EffectPass("P0") };
        internal EffectPassCollection() { }
        public int Count { get { return passes.Count; } }
        public EffectPass this[int index] { get { return passes[index]; } }
        public IEnumerator<EffectPass> GetEnumerator() { return passes.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class EffectTechnique
    {
        internal EffectTechnique(string name) { Name = name; Passes = new EffectPassCollection(); }
        public string Name { get; private set; }
        public EffectPassCollection Passes { get; private set; }
    }

    // Answers any name: the technique (one pass) is made on first use and kept.
    public class EffectTechniqueCollection
    {
        readonly Dictionary<string, EffectTechnique> items = new Dictionary<string, EffectTechnique>();
        internal EffectTechniqueCollection() { }
        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique t;
                // XNA returns null for a technique name the effect lacks; here a new technique
                // comes back instead.
                if (!items.TryGetValue(name, out t)) items[name] = t = new EffectTechnique(name);
                return t;
            }
        }
    }

    public class Effect
    {
        internal Effect(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
            Parameters = new EffectParameterCollection();
            Techniques = new EffectTechniqueCollection();
            CurrentTechnique = Techniques["Default"];
        }
        public GraphicsDevice GraphicsDevice { get; private set; }
        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }
        public void Begin() { }
        public void Begin(SaveStateMode saveStateMode) { }
        public void End() { }
    }

    public class BasicDirectionalLight
    {
        internal BasicDirectionalLight() { }
        public Vector3 Direction { get; set; } = Vector3.Down;
        public Vector3 DiffuseColor { get; set; } = Vector3.One;
        public Vector3 SpecularColor { get; set; } = Vector3.Zero;
        public bool Enabled { get; set; }
    }

    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice device, EffectPool effectPool) : base(device)
        {
            CurrentTechnique = Techniques["BasicEffect"];
            DirectionalLight0 = new BasicDirectionalLight();
            DirectionalLight1 = new BasicDirectionalLight();
            DirectionalLight2 = new BasicDirectionalLight();
        }
        public Matrix World { get; set; } = Matrix.Identity;
        public Matrix View { get; set; } = Matrix.Identity;
        public Matrix Projection { get; set; } = Matrix.Identity;
        public float Alpha { get; set; } = 1f;
        public Vector3 DiffuseColor { get; set; } = Vector3.One;
        public Vector3 EmissiveColor { get; set; } = Vector3.Zero;
        public Vector3 SpecularColor { get; set; } = Vector3.One;
        public float SpecularPower { get; set; } = 16f;
        public Vector3 AmbientLightColor { get; set; } = Vector3.Zero;
        public bool FogEnabled { get; set; }
        public bool LightingEnabled { get; set; }
        public bool VertexColorEnabled { get; set; }
        public bool TextureEnabled { get; set; }
        public Texture2D Texture { get; set; }
        public bool PreferPerPixelLighting { get; set; }
        public BasicDirectionalLight DirectionalLight0 { get; private set; }
        public BasicDirectionalLight DirectionalLight1 { get; private set; }
        public BasicDirectionalLight DirectionalLight2 { get; private set; }

        // A plain three-light rig (key, fill, back); nothing is shaded, so the exact values do not matter.
        public void EnableDefaultLighting()
        {
            // The ambient color, directions and light colors set below are not XNA's own values,
            // so a game that reads them back gets other numbers.
            LightingEnabled = true;
            AmbientLightColor = new Vector3(0.1f, 0.1f, 0.1f);
            SetLight(DirectionalLight0, new Vector3(-0.5f, -0.6f, -0.6f), new Vector3(1f, 1f, 0.9f), new Vector3(1f, 1f, 0.9f));
            SetLight(DirectionalLight1, new Vector3(0.7f, 0.3f, 0.5f), new Vector3(0.6f, 0.6f, 0.5f), Vector3.Zero);
            SetLight(DirectionalLight2, new Vector3(0.5f, -0.7f, 0.5f), new Vector3(0.3f, 0.3f, 0.4f), new Vector3(0.3f, 0.3f, 0.4f));
        }

        static void SetLight(BasicDirectionalLight l, Vector3 direction, Vector3 diffuse, Vector3 specular)
        {
            l.Direction = Vector3.Normalize(direction); l.DiffuseColor = diffuse; l.SpecularColor = specular; l.Enabled = true;
        }
    }
    #endregion

    #region Models
    public class ModelBone
    {
        internal ModelBone(string name, int index, ModelBone parent, Matrix transform) { Name = name; Index = index; Parent = parent; Transform = transform; }
        public string Name { get; private set; }
        public int Index { get; private set; }
        public ModelBone Parent { get; private set; }
        public Matrix Transform { get; set; }
    }

    public class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        internal ModelBoneCollection(IList<ModelBone> bones) : base(bones) { }
    }

    public class ModelMeshPart
    {
        internal ModelMeshPart(Effect effect) { Effect = effect; }
        public Effect Effect { get; set; }
    }

    public class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart>
    {
        internal ModelMeshPartCollection(IList<ModelMeshPart> parts) : base(parts) { }
    }

    // The effects of the mesh's parts, in part order; it follows changes to ModelMeshPart.Effect.
    public class ModelEffectCollection : IEnumerable<Effect>
    {
        readonly ModelMeshPartCollection parts;
        internal ModelEffectCollection(ModelMeshPartCollection parts) { this.parts = parts; }
        public int Count { get { return parts.Count; } }
        public Effect this[int index] { get { return parts[index].Effect; } }
        public IEnumerator<Effect> GetEnumerator() { foreach (ModelMeshPart p in parts) yield return p.Effect; }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ModelMesh
    {
        internal ModelMesh(string name, ModelBone parentBone, BoundingSphere sphere, IList<ModelMeshPart> parts)
        {
            Name = name; ParentBone = parentBone; BoundingSphere = sphere;
            MeshParts = new ModelMeshPartCollection(parts);
            Effects = new ModelEffectCollection(MeshParts);
        }
        public string Name { get; private set; }
        public ModelBone ParentBone { get; private set; }
        public BoundingSphere BoundingSphere { get; private set; }
        public ModelMeshPartCollection MeshParts { get; private set; }
        public ModelEffectCollection Effects { get; private set; }
        public void Draw() { }
    }

    public class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> meshes) : base(meshes) { }
    }

    public class Model
    {
        internal Model(IList<ModelBone> bones, IList<ModelMesh> meshes)
        {
            Bones = new ModelBoneCollection(bones);
            Meshes = new ModelMeshCollection(meshes);
            Root = bones[0];
        }

        // The blank model the content manager hands out: one bone (index 0), one mesh, one part with a BasicEffect.
        internal static Model Blank(GraphicsDevice device)
        {
            ModelBone root = new ModelBone("Root", 0, null, Matrix.Identity);
            ModelMesh mesh = new ModelMesh("Mesh", root, new BoundingSphere(Vector3.Zero, 1f),
                new List<ModelMeshPart> { new ModelMeshPart(new BasicEffect(device, null)) });
            return new Model(new List<ModelBone> { root }, new List<ModelMesh> { mesh });
        }

        public ModelBoneCollection Bones { get; private set; }
        public ModelMeshCollection Meshes { get; private set; }
        public ModelBone Root { get; private set; }

        // Bones are stored parents first, so one pass gives each bone's transform times its parent's.
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            // A null or too-short array fails here with NullReferenceException or
            // IndexOutOfRangeException; XNA checks first and throws ArgumentNullException or
            // ArgumentOutOfRangeException.
            for (int i = 0; i < Bones.Count; i++)
            {
                ModelBone b = Bones[i];
                destinationBoneTransforms[i] = b.Parent == null ? b.Transform : b.Transform * destinationBoneTransforms[b.Parent.Index];
            }
        }
    }
    #endregion

    #region Vertex data, buffers, queries
    public struct VertexElement
    {
        public short Stream, Offset;
        public VertexElementFormat VertexElementFormat;
        public VertexElementMethod VertexElementMethod;
        public VertexElementUsage VertexElementUsage;
        public byte UsageIndex;
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex)
        {
            Stream = stream; Offset = offset; VertexElementFormat = elementFormat; VertexElementMethod = elementMethod;
            VertexElementUsage = elementUsage; UsageIndex = usageIndex;
        }
    }

    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) { GraphicsDevice = graphicsDevice; Elements = elements; }
        public GraphicsDevice GraphicsDevice { get; private set; }
        internal VertexElement[] Elements { get; private set; }
    }

    internal static class VE
    {
        public static VertexElement E(short offset, VertexElementFormat f, VertexElementUsage u)
        {
            return new VertexElement(0, offset, f, VertexElementMethod.Default, u, 0);
        }
    }

    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;
        public VertexPositionColor(Vector3 position, Color color) { Position = position; Color = color; }
        public static readonly VertexElement[] VertexElements =
        {
            VE.E(0, VertexElementFormat.Vector3, VertexElementUsage.Position),
            VE.E(12, VertexElementFormat.Color, VertexElementUsage.Color),
        };
        public static int SizeInBytes { get { return 16; } }
    }

    public struct VertexPositionColorTexture
    {
        public Vector3 Position;
        public Color Color;
        public Vector2 TextureCoordinate;
        public VertexPositionColorTexture(Vector3 position, Color color, Vector2 textureCoordinate) { Position = position; Color = color; TextureCoordinate = textureCoordinate; }
        public static readonly VertexElement[] VertexElements =
        {
            VE.E(0, VertexElementFormat.Vector3, VertexElementUsage.Position),
            VE.E(12, VertexElementFormat.Color, VertexElementUsage.Color),
            VE.E(16, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate),
        };
        public static int SizeInBytes { get { return 24; } }
    }

    public struct VertexPositionNormalTexture
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;
        public VertexPositionNormalTexture(Vector3 position, Vector3 normal, Vector2 textureCoordinate) { Position = position; Normal = normal; TextureCoordinate = textureCoordinate; }
        public static readonly VertexElement[] VertexElements =
        {
            VE.E(0, VertexElementFormat.Vector3, VertexElementUsage.Position),
            VE.E(12, VertexElementFormat.Vector3, VertexElementUsage.Normal),
            VE.E(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate),
        };
        public static int SizeInBytes { get { return 32; } }
    }

    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;
        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate) { Position = position; TextureCoordinate = textureCoordinate; }
        public static readonly VertexElement[] VertexElements =
        {
            VE.E(0, VertexElementFormat.Vector3, VertexElementUsage.Position),
            VE.E(12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate),
        };
        public static int SizeInBytes { get { return 20; } }
    }

    public class VertexBuffer
    {
        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage) { GraphicsDevice = graphicsDevice; SizeInBytes = sizeInBytes; BufferUsage = usage; }
        public GraphicsDevice GraphicsDevice { get; private set; }
        public int SizeInBytes { get; private set; }
        public BufferUsage BufferUsage { get; private set; }
        public void SetData<T>(T[] data) where T : struct { }
    }

    public class IndexBuffer
    {
        public IndexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage, IndexElementSize elementSize)
        {
            GraphicsDevice = graphicsDevice; SizeInBytes = sizeInBytes; BufferUsage = usage; IndexElementSize = elementSize;
        }
        public GraphicsDevice GraphicsDevice { get; private set; }
        public int SizeInBytes { get; private set; }
        public BufferUsage BufferUsage { get; private set; }
        public IndexElementSize IndexElementSize { get; private set; }
        public void SetData<T>(T[] data) where T : struct { }
    }

    // Nothing is rasterised, so a query is supported and completes at End, but counts no pixels:
    // whatever the game gates on PixelCount (sun glow, lens flares) stays hidden.
    public class OcclusionQuery
    {
        public OcclusionQuery(GraphicsDevice graphicsDevice) { GraphicsDevice = graphicsDevice; }
        public GraphicsDevice GraphicsDevice { get; private set; }
        public bool IsSupported { get { return true; } }
        public bool IsComplete { get; private set; }
        public int PixelCount { get { return 0; } }
        public void Begin() { IsComplete = false; }
        public void End() { IsComplete = true; }
    }
    #endregion
}
