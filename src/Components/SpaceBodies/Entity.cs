/*
 * Entity is an abstract drawable game component that holds the shared transform, rendering and
 * gameplay state for objects in the scene. The constructor leaves it disabled and invisible, and
 * LoadContent builds a white BasicEffect and a vertex declaration for the colour-and-texture
 * vertex format. While IsBaseEntityVertexBuffer is set, each Update copies PointListVPCT into a
 * vertex buffer that is created on the first such update. DrawModel renders a Model using the
 * game's lights, view and projection, offset by Position. BackUpRenderState and RestoreRenderState
 * share two depth flags, so a backup has to come before any restore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace Labs.Games.RGC.Components.SpaceBodies
{
    /// <summary>
    /// Base for game objects; derived types fill the vertex arrays or call DrawModel, and use the
    /// protected render-state pair around their own depth changes.
    /// </summary>
    public abstract class Entity : DrawableGameComponent
    {
        private string identity;
        protected VertexDeclaration vertexDeclaration;
        protected VertexPositionNormalTexture[] pointListVPNT;
        protected VertexPositionColorTexture[] pointListVPCT;
        protected VertexBuffer vertexBuffer;
        private int[] pointListIndex;
        
        private BasicEffect basicEffect;
        private ContentManager contentManager;

        private BoundingSphere boundingSphere;

        private Vector3 position;
        private Vector3 orientation;
        private Vector3 targetOrientation;
        private float angularAcceleration;
        private Vector3 scale;
        private float speed;
        /// <summary>
        /// Backing field for ScaleOrientationPositionMTX; Entity itself only reads and writes it
        /// through that property.
        /// </summary>
        private Matrix sotMTX;
        private int score;
        private bool isMostlyTransparent;
        private bool isCollidable;
        private bool isDead;
        /// <summary>
        /// When true, Update re-uploads PointListVPCT every frame; clearing it stops Entity from
        /// touching vertexBuffer at all.
        /// </summary>
        private bool baseEntityVertexBuffer;
        private Dictionary<String, Texture2D> textures;
        /// <summary>
        /// Depth flags captured by BackUpRenderState and written back by RestoreRenderState; they
        /// are meaningful only after a backup.
        /// </summary>
        private bool depthBufferEnabled;
        private bool depthBufferWriteEnabled;

        public string Identity { get { return identity; } set { identity = value; } }
        protected VertexDeclaration VertexDeclaration { get { return vertexDeclaration; } set { vertexDeclaration = value; } }
        protected VertexPositionNormalTexture[] PointListVPNT { get { return pointListVPNT; } set { pointListVPNT = value; } }
        protected VertexPositionColorTexture[] PointListVPCT { get { return pointListVPCT; } set { pointListVPCT = value; } }
        protected VertexBuffer VertexBuffer { get { return vertexBuffer; } set { vertexBuffer = value; } }
        public int[] PointListIndex { get { return pointListIndex; } set { pointListIndex = value; } }
        public BasicEffect BasicEffect { get { return basicEffect; } set { basicEffect = value; } }
        public ContentManager ContentManager { get { return contentManager; } set { contentManager = value; } }
        public BoundingSphere BoundingSphere { get { return boundingSphere; } set { boundingSphere = value; } }

        public Vector3 Position { get { return position; } set { position = value; } }
        public Vector3 Orientation { get { return orientation; } set { orientation = value; } }
        public Vector3 TargetOrientation { get { return targetOrientation; } set { targetOrientation = value; } }
        public float AngularAcceleration { get { return angularAcceleration; } set { angularAcceleration = value; } }
        public Vector3 Scale { get { return scale; } set { scale = value; } }
        public float Speed { get { return speed; } set { speed = value; } }
        public Matrix ScaleOrientationPositionMTX { get { return sotMTX; } set { sotMTX = value; } }
        public int Score { get { return score; } set { score = value; } }
        public bool IsMostlyTransparent { get { return isMostlyTransparent; } set { isMostlyTransparent = value; } }
        public bool IsCollidable { get { return isCollidable; } set { isCollidable = value; } }
        public bool IsDead { get { return isDead; } set { isDead = value; } }
        public bool IsBaseEntityVertexBuffer { get { return baseEntityVertexBuffer; } set { baseEntityVertexBuffer = value; } }
        public Dictionary<String, Texture2D> Textures { get { return textures; } set { textures = value; } }
        public RailGunCharlie RGC { get; set; }

        /// <summary>
        /// Each entity gets its own ContentManager over the game's services, and it starts with
        /// Enabled and Visible false, so it neither updates nor draws until a caller turns it on.
        /// </summary>
        public Entity(RailGunCharlie game, Vector3 aPosition, Vector3 aOrientation, float aSpeed)
            : base(game)
        {
            contentManager = new ContentManager(game.Services);
            RGC = game;
            position = aPosition;
            orientation = aOrientation;
            speed = aSpeed;

            Enabled = false;
            Visible = false;

            IsMostlyTransparent = false;
            IsCollidable = false;

            IsBaseEntityVertexBuffer = true;

            // A zero-radius sphere at the starting Position, which derived types replace with a
            // real size (RockPillar does so on every update).
            BoundingSphere = new BoundingSphere(Position, 0);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // DrawableGameComponent calls LoadContent from its Initialize once a graphics device
            // exists, so the effect is ready before the first Draw.
            InitialiseEffect();
        }
        
        private void InitialiseEffect()
        {
            // The declaration matches VertexPositionColorTexture, the format of PointListVPCT that
            // Update uploads, and not the PointListVPNT array.
            vertexDeclaration = new VertexDeclaration(GraphicsDevice, VertexPositionColorTexture.VertexElements);

            // Passing null gives the effect no shared pool; a white diffuse colour multiplies
            // vertex colours and textures by one, leaving them unchanged.
            basicEffect = new BasicEffect(GraphicsDevice, null);
            basicEffect.DiffuseColor = new Vector3(1, 1, 1);
        }

        public override void Update(GameTime gameTime)
        {
            // Nothing is uploaded until a derived type has assigned the PointListVPCT array.
            if (IsBaseEntityVertexBuffer && PointListVPCT != null)
            {
                if (vertexBuffer == null)
                {
                    // The size in bytes is the vertex size times the array length at the first
                    // upload; for example, 100 vertices take 100 × SizeInBytes bytes.
                    VertexBuffer = new VertexBuffer(GraphicsDevice, VertexPositionColorTexture.SizeInBytes * PointListVPCT.Length, BufferUsage.None);

                    // This also covers an Update that runs before LoadContent has created the
                    // declaration.
                    if (vertexDeclaration == null)
                    {
                        vertexDeclaration = new VertexDeclaration(GraphicsDevice, VertexPositionColorTexture.VertexElements);
                    }
                }
                // The whole array is copied each frame, so vertex edits made by a derived type
                // show on the next draw.
                VertexBuffer.SetData<VertexPositionColorTexture>(PointListVPCT);
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// The result is the point at distance radius from radialCentre in the direction of
        /// Position, plus offset. For example, centre (0,0,0), Position (10,0,0), radius 5 and
        /// offset (0,1,0) give (5,1,0). If Position equals radialCentre, the direction has zero
        /// length and normalising it gives non-numeric components.
        /// </summary>
        public Vector3 GetRadialPosition(Vector3 radialCentre, float radius, Vector3 offset)
        {
            Vector3 radialVector = Vector3.Subtract(Position, radialCentre);
            radialVector.Normalize();
            radialVector = Vector3.Add(Vector3.Multiply(radialVector, radius), offset);
            return Vector3.Add(radialCentre, radialVector);
        }

        public void DrawModel(Model m, Matrix world)
        {
            if (m != null)
            {
                // The absolute bone transforms place each mesh relative to the model root instead
                // of relative to its parent bone.
                Matrix[] modelTransforms = new Matrix[m.Bones.Count];

                m.CopyAbsoluteBoneTransformsTo(modelTransforms);
                
                foreach (ModelMesh mesh in m.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // The game's light settings are applied to each mesh effect before the
                        // camera matrices, so every model in the scene shares the same lighting.
                        RGC.AdjustBasicEffectLights(effect);
                        effect.View = RGC.MatrixContainer.ViewMatrix;
                        effect.Projection = RGC.MatrixContainer.ProjectionMatrix;
                        // The order is bone transform, then the caller's world, then a translation
                        // by Position. Any translation already in world is therefore added on top
                        // of the entity's Position.
                        effect.World = modelTransforms[mesh.ParentBone.Index] * world * Matrix.CreateTranslation(Position);

                    }
                    mesh.Draw();
                }
            }
        }

        /// <summary>
        /// Call this before changing depth-buffer state for a special draw, so RestoreRenderState
        /// can put the device back afterwards.
        /// </summary>
        protected void BackUpRenderState()
        {
            depthBufferEnabled = GraphicsDevice.RenderState.DepthBufferEnable;
            depthBufferWriteEnabled = GraphicsDevice.RenderState.DepthBufferWriteEnable;
        }

        protected void RestoreRenderState()
        {
            GraphicsDevice.RenderState.DepthBufferEnable = depthBufferEnabled;
            GraphicsDevice.RenderState.DepthBufferWriteEnable = depthBufferWriteEnabled;
        }

        /// <summary>
        /// Adds the position, orientation and scale on separate lines after the base component's
        /// text, for debugging output.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(base.ToString() + "\n");
            sb.AppendLine("-- Entity --------------------------------");
            sb.AppendLine("Position = " + Position);
            sb.AppendLine("Orientation = " + Orientation);
            sb.AppendLine("Scale = " + Scale);
            return sb.ToString();
        }
    }
}
