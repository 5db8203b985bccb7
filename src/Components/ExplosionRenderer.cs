using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Labs.Games.RGC.Entity;
using Labs.Games.RGC.Entity.Particles;
using Labs.Games.RGC.Helper;

namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// Every explosion in the game: pools of cloud puffs (billboards) and of shapes standing on
    /// the planet (disks, columns, tori). All positions are relative to the planet centre. When a
    /// pool is used up, further puffs or shapes are dropped until some die.
    /// </summary>
    public class ExplosionRenderer : DrawableGameComponent
    {
        /* ------------------------------------------------- */
        #region Member Variables
        private static int CLOUD_SIZE = 512;
        private static int SHAPE_SIZE = 32;
        /// <summary>
        /// Number of cloud frames; an overlay frame index picks one, wrapping round.
        /// </summary>
        private static int FRAME_COUNT = 12;
        /// <summary>
        /// How many times its start scale a plain cloud puff grows to.
        /// </summary>
        private static float CLOUD_GROWTH = 3.0f;
        /// <summary>
        /// Puffs thrown out by one blast about a position and altitude.
        /// </summary>
        private static int BLAST_PUFFS = 8;
        #endregion
        /* ------------------------------------------------- */
        #region Properties
        public RailGunCharlie RGC { get; set; }
        public Model CloudModel { get; set; }
        public Model DiskModel { get; set; }
        public Model ColumnModel { get; set; }
        public Model TorusModel { get; set; }
        public Texture2D[] CloudFrames { get; set; }

        public List<CloudParticle> Clouds { get; set; }
        public List<ShapeParticle> Shapes { get; set; }
        public List<Particle> VisibleParticles { get; set; }

        /// <summary>
        /// The pools are filled here; the models come with SetUpGameComponents.
        /// </summary>
        public ExplosionRenderer(RailGunCharlie game)
            : base(game)
        {
            RGC = game;
            Clouds = new List<CloudParticle>(CLOUD_SIZE);
            Shapes = new List<ShapeParticle>(SHAPE_SIZE);
            VisibleParticles = new List<Particle>(CLOUD_SIZE + SHAPE_SIZE);
            for (int i = 0; i < CLOUD_SIZE; i++)
            {
                Clouds.Add(new CloudParticle(game));
            }
            for (int i = 0; i < SHAPE_SIZE; i++)
            {
                Shapes.Add(new ShapeParticle(game));
            }
        }
        #endregion
        /* ------------------------------------------------- */
        #region Initialisation and Loading

        public void SetUpGameComponents()
        {
            CloudModel = Game.Content.Load<Model>("FBX/Explosion/cloud");
            DiskModel = Game.Content.Load<Model>("FBX/Explosion/disk");
            ColumnModel = Game.Content.Load<Model>("FBX/Explosion/column");
            TorusModel = Game.Content.Load<Model>("FBX/Explosion/torus");

            CloudFrames = new Texture2D[FRAME_COUNT];
            for (int i = 0; i < FRAME_COUNT; i++)
            {
                CloudFrames[i] = Game.Content.Load<Texture2D>("Sprites/Explosion/cloud" + i.ToString("00"));
            }
        }

        #endregion
        /* ------------------------------------------------- */
        #region Cloud Explosions

        /// <summary>
        /// One puff of smoke at pos (overlay frame 0) that grows from size to three times size
        /// over its life in seconds.
        /// </summary>
        public void SpawnCloudExplosion(Vector3 pos, Vector4 colour, double life, float size)
        {
            SpawnCloudExplosionbyIndexAndScale(pos, colour, life, size, 0, size * CLOUD_GROWTH);
        }

        /// <summary>
        /// One puff at pos drawn with the given overlay frame, growing from size to three times
        /// size over its life.
        /// </summary>
        public void SpawnCloudExplosionbyIndex(Vector3 pos, Vector4 colour, double life, float size, int index)
        {
            SpawnCloudExplosionbyIndexAndScale(pos, colour, life, size, index, size * CLOUD_GROWTH);
        }

        /// <summary>
        /// One puff at pos drawn with the given overlay frame, growing from size to scale over
        /// its life.
        /// </summary>
        public void SpawnCloudExplosionbyIndexAndScale(Vector3 pos, Vector4 colour, double life, float size, int index, float scale)
        {
            CloudParticle cloud = FindFreeCloud();
            if (cloud != null)
            {
                cloud.Spawn(pos, Vector3.Zero, colour, life, size, scale, CloudModel, GetFrame(index), null, RGC.Planet);
            }
        }

        /// <summary>
        /// A blast about a surface position and altitude, tied to an entity: eight puffs of the
        /// given scale and overlay frame fly out from the entity's centre in random directions,
        /// reaching innerBlast world units from it as they die, and ride along with the entity
        /// while it lives. A life of zero still shows the blast for one frame.
        /// </summary>
        /// <param name="colour">Colour and opacity of the puffs.</param>
        /// <param name="life">Seconds the puffs live.</param>
        /// <param name="innerBlast">Radius the puffs reach, in world units.</param>
        /// <param name="overlayFrameIndex">Cloud frame the puffs are drawn with.</param>
        /// <param name="scale">Scale of each puff, which grows to three times that.</param>
        /// <param name="positionXY">Surface position of the blast when no entity is given.</param>
        /// <param name="altitude">Height of the blast above the surface.</param>
        /// <param name="ge">Entity the blast is tied to, or null.</param>
        public void SpawnCloudExplosionbyIndexScalePositionXYandAltitude(Vector4 colour, double life, float innerBlast, int overlayFrameIndex, float scale, Vector2 positionXY, float altitude, GameEntity ge)
        {
            Vector3 centre = GetPlanetaryPosition(positionXY, altitude);
            float speed = innerBlast / (float)Math.Max(life, 0.001);
            for (int i = 0; i < BLAST_PUFFS; i++)
            {
                CloudParticle cloud = FindFreeCloud();
                if (cloud == null)
                {
                    break;
                }
                cloud.Spawn(centre, GetRandomDirection() * speed, colour, life, scale, scale * CLOUD_GROWTH, CloudModel, GetFrame(overlayFrameIndex), ge, RGC.Planet);
            }
        }

        /// <summary>
        /// A shower of particleCount small puffs at a surface position and altitude, each of the
        /// given size and overlay frame, flung out in random directions at up to forty times
        /// their size in world units per second (dust thrown up where an entity strikes the edge
        /// of the playfield, the last flash of a smart bomb). Unlike the overload tied to an
        /// entity, the third argument is the puff size and the fifth the number of puffs; a
        /// shower larger than the free pool is cut short.
        /// </summary>
        /// <param name="colour">Colour and opacity of the puffs.</param>
        /// <param name="life">Seconds the puffs live.</param>
        /// <param name="particleSize">Scale of each puff, which grows to three times that.</param>
        /// <param name="overlayFrameIndex">Cloud frame the puffs are drawn with.</param>
        /// <param name="particleCount">Number of puffs.</param>
        /// <param name="positionXY">Surface position of the shower.</param>
        /// <param name="altitude">Height of the shower above the surface.</param>
        public void SpawnCloudExplosionbyIndexScalePositionXYandAltitude(Vector4 colour, double life, float particleSize, int overlayFrameIndex, int particleCount, Vector2 positionXY, float altitude)
        {
            Vector3 centre = GetPlanetaryPosition(positionXY, altitude);
            for (int i = 0; i < particleCount; i++)
            {
                CloudParticle cloud = FindFreeCloud();
                if (cloud == null)
                {
                    break;
                }
                float speed = particleSize * 40.0f * (float)RGC.Rnd.NextDouble();
                cloud.Spawn(centre, GetRandomDirection() * speed, colour, life, particleSize, particleSize * CLOUD_GROWTH, CloudModel, GetFrame(overlayFrameIndex), null, RGC.Planet);
            }
        }

        #endregion
        /* ------------------------------------------------- */
        #region Shape Explosions

        /// <summary>
        /// A shock disk lying on the ground at pos, spreading from size to eight times size in a
        /// second, tinted by the sky.
        /// </summary>
        public void SpawnDiskExplosion(Vector3 pos, float size)
        {
            SpawnShape(pos, RGC.Planet.SkyColourVivid, 1.0, new Vector3(size, 1.0f, size), new Vector3(size * 8.0f, 1.0f, size * 8.0f), DiskModel);
        }

        /// <summary>
        /// A column of fire shooting up from pos where a bolt struck the ground.
        /// </summary>
        public void SpawnColumnExplosion(Vector3 pos)
        {
            SpawnShape(pos, new Vector4(1.0f, 0.8f, 0.4f, 1.0f), 1.0, new Vector3(5.0f, 1.0f, 5.0f), new Vector3(8.0f, 60.0f, 8.0f), ColumnModel);
        }

        /// <summary>
        /// A ring of smoke spreading over the ground at pos.
        /// </summary>
        public void SpawnTorusExplosion(Vector3 pos)
        {
            SpawnTorusExplosionByScale(pos, 1.0f, 20.0f);
        }

        /// <summary>
        /// A ring spreading over the ground at pos from startScale to endScale in a second and a
        /// half.
        /// </summary>
        public void SpawnTorusExplosionByScale(Vector3 pos, float startScale, float endScale)
        {
            SpawnShape(pos, Vector4.One, 1.5, Vector3.One * startScale, Vector3.One * endScale, TorusModel);
        }

        private void SpawnShape(Vector3 pos, Vector4 colour, double life, Vector3 startScale, Vector3 endScale, Model model)
        {
            foreach (ShapeParticle shape in Shapes)
            {
                if (!shape.Enabled)
                {
                    shape.Spawn(pos, colour, life, startScale, endScale, model, RGC.Planet);
                    break;
                }
            }
        }

        #endregion
        /* ------------------------------------------------- */
        #region Helpers

        private CloudParticle FindFreeCloud()
        {
            foreach (CloudParticle cloud in Clouds)
            {
                if (!cloud.Enabled)
                {
                    return cloud;
                }
            }
            return null;
        }

        private Texture2D GetFrame(int index)
        {
            return CloudFrames[((index % FRAME_COUNT) + FRAME_COUNT) % FRAME_COUNT];
        }

        /// <summary>
        /// A unit vector in a random direction.
        /// </summary>
        private Vector3 GetRandomDirection()
        {
            float yaw = (float)RGC.Rnd.NextDouble() * MathHelper.TwoPi;
            float pitch = (float)Math.Acos(RGC.Rnd.NextDouble() * 2.0 - 1.0);
            return Vector3.Transform(Vector3.Up, Matrix.CreateRotationZ(pitch) * Matrix.CreateRotationY(yaw));
        }

        /// <summary>
        /// The point relative to the planet centre at a surface position and an altitude above
        /// the radius, in the planet's turn of this moment.
        /// </summary>
        private Vector3 GetPlanetaryPosition(Vector2 positionXY, float altitude)
        {
            Vector3 ppo = GameEntityStandard.GetPlanetPosOrientationFromPositionXY(positionXY);
            return Vector3.Transform(Vector3.Zero,
                Matrix.CreateTranslation(0f, RGC.Planet.Radius + altitude, 0f) *
                Matrix.CreateRotationZ(ppo.Y) *
                Matrix.CreateRotationY(RGC.Planet.Rotation + ppo.X));
        }

        #endregion
        /* ------------------------------------------------- */
        #region Update and Draw

        /// <summary>
        /// Ages every live particle and lists those within visual distance for drawing.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            VisibleParticles.Clear();
            foreach (CloudParticle cloud in Clouds)
            {
                UpdateParticle(cloud, gameTime);
            }
            foreach (ShapeParticle shape in Shapes)
            {
                UpdateParticle(shape, gameTime);
            }
            base.Update(gameTime);
        }

        private void UpdateParticle(Particle particle, GameTime gameTime)
        {
            if (particle.Enabled)
            {
                particle.Update(gameTime);
                if (particle.Enabled && particle.DistanceToPlayer < RGC.VisualDistance)
                {
                    VisibleParticles.Add(particle);
                }
            }
        }

        /// <summary>
        /// Translucent and double-sided, depth-tested without depth writes so the particles do
        /// not hide one another; culling and depth writes are put back afterwards.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (VisibleParticles.Count > 0)
            {
                RenderState rs = GraphicsDevice.RenderState;
                rs.DepthBufferEnable = true;
                rs.DepthBufferWriteEnable = false;
                rs.CullMode = CullMode.None;

                foreach (Particle particle in VisibleParticles)
                {
                    particle.Draw(gameTime);
                }

                rs.CullMode = CullMode.CullCounterClockwiseFace;
                rs.DepthBufferWriteEnable = true;
            }
            base.Draw(gameTime);
        }

        #endregion
    }
}
