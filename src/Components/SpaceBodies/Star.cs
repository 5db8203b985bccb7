/*
 * Renders a star as a sun model scaled by Radius and spun about Y, surrounded by textured light
 * shards that rotate around its Position. Radius, shard count, shard lengths and starting shard
 * orientations come from Randomiser values keyed by fixed ids, offset by shard index where each
 * shard needs its own value. LoadContent loads the model and fade texture, sets up the shared
 * BasicEffect and then calls GenerateShards. Update advances the rotations and rebuilds
 * WorldMatrix, and Draw renders the model followed by the shards.
 */
using System;
using System.Collections.Generic;
using Labs.Games.RGC.Helper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Labs.Games.RGC.Components.SpaceBodies
{
    public class Star : SpaceBody
    {
        public const Int32 STARS_TYPE = 1;


        public const Int32 STAR_RADIUS_RND_ID = 20000;
        public const Int32 STAR_COLOR_RND_ID = 20001;
        public const Int32 STAR_LIGHTSHARDS_RND_ID = 20002;

        /// <summary>
        /// Fade texture set on BasicEffect for the shard quads.
        /// </summary>
        Texture2D fadeTex;
        float radius;

        Model starModel;

        Matrix worldMatrix;
        Vector3 galacticPosition;

        /// <summary>
        /// Six vertices per shard, keyed by shard index 0 to count minus 1 so each key matches the
        /// same index in ShardOrientation.
        /// </summary>
        Dictionary<int, VertexPositionTexture[]> vptList;
        Vector3[] shardOrientation;

        #region Properties

        public float Radius
        {
            get { return radius; }
            set { radius = value; }
        }

        public Model StarModel
        {
            get { return starModel; }
            set { starModel = value; }
        }

        public Matrix WorldMatrix
        {
            get { return worldMatrix; }
            set { worldMatrix = value; }
        }

        public Vector3 GalacticPosition
        {
            get { return galacticPosition; }
            set { galacticPosition = value; }
        }
        public Dictionary<int, VertexPositionTexture[]> VPTList
        {
            get { return vptList; }
            set { vptList = value; }
        }
        public Vector3[] ShardOrientation
        {
            get { return shardOrientation; }
            set { shardOrientation = value; }
        }

        #endregion

        // std constructor
        public Star(RailGunCharlie game, int seed, Vector3 galacticPosition)
            : base(game, seed)
        {
            this.GalacticPosition = galacticPosition;
            this.Position = Vector3.Zero;
            // Radius is at least 5000, plus a randomiser value scaled by 5000.
            this.Radius = 5000.0f + Randomiser.GetRandomValueScaled(STAR_RADIUS_RND_ID, 5000.0f);
        }

        /// <summary>
        /// Builds a PredictableRandomiser from the seed for the colour calculation.
        /// CalculateStarsColour returns Vector3.One without reading it, so every seed gives white.
        /// </summary>
        public static Vector3 GetStarColourBySeed(Int32 seed)
        {
            PredictableRandomiser pr = new PredictableRandomiser(seed);

            return CalculateStarsColour(pr);
        }

        private static Vector3 CalculateStarsColour(PredictableRandomiser pr)
        {
            return Vector3.One;
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            this.StarModel = this.Game.Content.Load<Model>("FBX/Sun");

            this.BasicEffect = new BasicEffect(this.GraphicsDevice, null);

            BasicEffect.EmissiveColor   = new Vector3(1.0f, 1.0f, 1.0f);

            BasicEffect.FogEnabled = false;

            BasicEffect.VertexColorEnabled = false;
            BasicEffect.Alpha = 1.0f;
            
            BasicEffect.LightingEnabled = true;
            BasicEffect.TextureEnabled = true;

            fadeTex = Game.Content.Load<Texture2D>("Images/fade64x256");
            BasicEffect.Texture = fadeTex;

            // Runs after the effect setup because it also assigns VertexDeclaration, which
            // DrawStarShards sets on the device.
            GenerateShards();
        }

        private void GenerateShards()
        {
            VertexDeclaration = new VertexDeclaration(GraphicsDevice, VertexPositionTexture.VertexElements);

            // Compute random sample
            int shardCount = 48 + (int)Randomiser.GetRandomValueScaled(STAR_LIGHTSHARDS_RND_ID, 16);
            
            VPTList = new Dictionary<int, VertexPositionTexture[]>();
            // Shard count is 48 plus the integer part of a randomiser value scaled by 16.
            ShardOrientation = new Vector3[shardCount];

            // Shards generator
            for (int i = 0; i < shardCount; i++)
            {
                VertexPositionTexture[] vpt = new VertexPositionTexture[6];
                
                // Each shard is a quad 8000 units wide with its base on y = 0 and its top at
                // 100000 plus a scaled random value. V is 0 along the top edge and 1 along the
                // base, so the fade texture runs along the shard's length.
                vpt[0] = new VertexPositionTexture(new Vector3(-4000.0f, 100000f + Randomiser.GetRandomValueScaled(STAR_LIGHTSHARDS_RND_ID + i, 100000f), 0.0f), new Vector2(0.0f, 0.0f));
                vpt[1] = new VertexPositionTexture(new Vector3(4000.0f, 100000f + Randomiser.GetRandomValueScaled(STAR_LIGHTSHARDS_RND_ID + i, 100000f), 0.0f), new Vector2(1.0f, 0.0f));
                // Vertices 0 to 2 and 3 to 5 form the two triangles that DrawStarShards draws as a
                // TriangleList.
                vpt[2] = new VertexPositionTexture(new Vector3(-4000.0f, 0.0f, 0.0f), new Vector2(0.0f, 1.0f));
                vpt[3] = new VertexPositionTexture(new Vector3(4000.0f, 100000f + Randomiser.GetRandomValueScaled(STAR_LIGHTSHARDS_RND_ID + i, 100000f), 0.0f), new Vector2(1.0f, 0.0f));
                vpt[4] = new VertexPositionTexture(new Vector3(4000.0f, 0.0f, 0.0f), new Vector2(1.0f, 1.0f));
                vpt[5] = new VertexPositionTexture(new Vector3(-4000.0f, 0.0f, 0.0f), new Vector2(0.0f, 1.0f));                

                VPTList.Add(i, vpt);                

                // Starting yaw, pitch and roll come from separate id ranges (21002, 22002 and
                // 23002, each plus i), so each shard and axis gets its own key.
                ShardOrientation[i] = new Vector3(Randomiser.GetRandomValueScaled(21002 + i, 10f), Randomiser.GetRandomValueScaled(22002 + i, 10f), Randomiser.GetRandomValueScaled(23002 + i, 10f));
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Angles grow by elapsed minutes, so the star turns one radian per minute of game
            // time. At 60 fps each frame adds 1/3600 of a radian.
            this.Orientation += new Vector3(0.0f, (float)gameTime.ElapsedGameTime.TotalMinutes, -(float)gameTime.ElapsedGameTime.TotalMinutes);
            for(int i = 0; i < ShardOrientation.Length; i++)
                this.ShardOrientation[i] += new Vector3(0.0f, (float)gameTime.ElapsedGameTime.TotalMinutes * 4.0f, -(float)gameTime.ElapsedGameTime.TotalMinutes * 4.0f);

            // Only the Y angle is used here. Translation to Position is added in DrawStar.
            this.WorldMatrix = Matrix.CreateScale(this.Radius) * Matrix.CreateRotationY(this.Orientation.Y);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            this.DrawStar(this.StarModel, this.WorldMatrix);
            this.DrawStarShards(gameTime);
        }

        public void DrawStar(Model m, Matrix world)
        {
            if (m != null)
            {
                Matrix[] modelTransforms = new Matrix[m.Bones.Count];

                m.CopyAbsoluteBoneTransformsTo(modelTransforms);

                foreach (ModelMesh mesh in m.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.DiffuseColor    = new Vector3(1.0f, 1.0f, 0.0f);
                        effect.SpecularColor   = Vector3.One;
                        effect.LightingEnabled = true;

                        effect.EmissiveColor  = new Vector3(0.5f, 0.4f, 0.1f);
                        effect.SpecularPower = 1.0f;

                        // The light direction is the negated camera position, so light travels
                        // from the camera toward the world origin.
                        effect.DirectionalLight0.Direction = Vector3.Negate(RGC.CameraProcessor.CameraPosition); ;
                        effect.DirectionalLight0.Enabled = true;
                        effect.DirectionalLight0.SpecularColor = Vector3.One;
                        effect.DirectionalLight0.DiffuseColor = new Vector3(1.0f, 1.0f, 0.0f);

                        effect.View = RGC.MatrixContainer.ViewMatrix;    
                        effect.Projection = RGC.MatrixContainer.ProjectionMatrix;

                        // Combines the mesh's bone transform, then the star's scale and spin, then
                        // the move to Position.
                        effect.World = modelTransforms[mesh.ParentBone.Index] * world * Matrix.CreateTranslation(this.Position);
                    }
                    mesh.Draw();
                }
            }
        }

        private void DrawStarShards(GameTime gameTime)
        {
            // Device state is set on every draw so the shards use the position-texture format and
            // standard alpha blending.
            this.GraphicsDevice.VertexDeclaration = VertexDeclaration;

            GraphicsDevice.RenderState.AlphaBlendEnable = true;
            GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            GraphicsDevice.RenderState.AlphaSourceBlend = Blend.One;
            GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            GraphicsDevice.RenderState.AlphaDestinationBlend = Blend.InverseSourceAlpha;
            GraphicsDevice.RenderState.BlendFunction = BlendFunction.Add;

            BasicEffect.Alpha = 1.0f;

            BasicEffect.TextureEnabled = true;

            for (int i = 0; i < ShardOrientation.Length; i++)
            {
                // Y of the orientation is yaw, X is pitch and Z is roll. The shard is rotated
                // about its own base and then moved to the star's Position.
                BasicEffect.World = Matrix.CreateFromYawPitchRoll
                (
                    ShardOrientation[i].Y,
                    ShardOrientation[i].X,
                    ShardOrientation[i].Z
                ) * Matrix.CreateTranslation(this.Position);

                BasicEffect.View = RGC.MatrixContainer.ViewMatrix;
                BasicEffect.Projection = RGC.MatrixContainer.ProjectionMatrix;

                // Begin and End wrap each shard, so the World set for that shard is in effect when
                // it is drawn.
                BasicEffect.Begin();               

                foreach (EffectPass pass in BasicEffect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    // Two triangles from the six vertices; VPTList[i] throws if shards were not
                    // generated for this index.
                    this.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, VPTList[i], 0, 2);
                    pass.End();
                }

                BasicEffect.End();
            }
        }
    }
}
