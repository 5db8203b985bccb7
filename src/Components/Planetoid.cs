/*
 * Holds the planet a level is played over and draws its model: its size, spin, sky colours, drag
 * coefficients and two warp-gate spheres. Reset takes a level seed and derives the name, sky
 * colours and gate placement from it. Update advances the spin about Y and, when the level has
 * gates, moves their spheres to follow it. GetSurfacePoint turns a surface position into a world
 * point at the current spin, and both Reset and Update use it for the gates.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Labs.Games.RGC.Helper;

namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// The small planet that a level is played over. Every entity's PositionXY, Altitude and
    /// orientation are taken relative to it. It sits at the origin and spins slowly about Y.
    /// </summary>
    public class Planetoid : DrawableGameComponent
    {
        /* ------------------------------------------------- */
        #region Member Variables
        /// <summary>
        /// surface: the planet's own look; spaceside: seen from space; mutant: every pod was lost.
        /// </summary>
        public enum RenderModes { surface, spaceside, mutant };

        /// <summary>
        /// Radians per second. One full turn takes 2π / 0.01, about 628 seconds.
        /// </summary>
        private static float ROTATION_SPEED = 0.01f;
        /// <summary>
        /// Radius of each warp gate's bounding sphere, in world units.
        /// </summary>
        private static float WARP_GATE_RADIUS = 300f;
        #endregion
        /* ------------------------------------------------- */
        #region Properties
        public RailGunCharlie RGC { get; set; }
        public string Name { get; set; }
        public int Seed { get; set; }
        public Vector3 Position { get; set; }
        public float Radius { get; set; }
        /// <summary>
        /// With the default Radius of 2000 this is about 12566 units.
        /// </summary>
        public float Circumference
        {
            get { return MathHelper.TwoPi * Radius; }
        }
        /// <summary>
        /// Spin about Y in radians. Update takes 2π off once it passes 2π.
        /// </summary>
        public float Rotation { get; set; }
        public RenderModes RenderMode { get; set; }
        public Vector4 SkyColour { get; set; }
        public Vector4 SkyColourVivid { get; set; }
        public Texture2D Rock1Texture { get; set; }
        public Model PlanetModel { get; set; }
        public float AtmosphericDragCoefficient { get; set; }
        public float PlanetaryDragCoefficient { get; set; }
        public bool HasWarpGates { get; set; }
        /// <summary>
        /// Updated each frame only while HasWarpGates is set. Reset places both gates either way.
        /// </summary>
        public BoundingSphere WarpGate1BoundingSphere { get; set; }
        public BoundingSphere WarpGate2BoundingSphere { get; set; }
        public List<Pod> WarpGatePods { get; set; }
        #endregion
        /* ------------------------------------------------- */
        #region Initialisation and Loading
        public Planetoid(RailGunCharlie game)
            : base(game)
        {
            RGC = game;
            // These hold until the first Reset. Reset replaces the name, sky colours and gates,
            // but leaves Position, Radius and both drag coefficients as set here.
            Position = Vector3.Zero;
            Radius = 2000f;
            AtmosphericDragCoefficient = 0.5f;
            PlanetaryDragCoefficient = 2.0f;
            RenderMode = RenderModes.surface;
            SkyColour = new Vector4(0.5f, 0.6f, 0.9f, 1f);
            SkyColourVivid = Vector4.One;
            WarpGatePods = new List<Pod>();
        }

        public void SetUpGameComponents()
        {
            PlanetModel = Game.Content.Load<Model>("FBX/Planets/planet");
            Rock1Texture = Game.Content.Load<Texture2D>("FBX/Planets/Textures/rock1");
        }

        /// <summary>
        /// Gives the planet of a level its name, sky colours and warp gates from the level's seed.
        /// </summary>
        public void Reset(int seed, bool hasWarpGates)
        {
            Seed = seed;
            // The sky colours come from a Random seeded with the level seed. Its three draws must
            // stay in this order, or a seed's colours change.
            Random rnd = new Random(seed);
            Name = NameGenerator.GetStarName(seed, new PredictableRandomiser(seed));
            RenderMode = RenderModes.surface;
            // Each channel is 0.3 + r × 0.7 with r in [0, 1), so each lies in [0.3, 1.0).
            Vector3 sky = new Vector3(0.3f + (float)rnd.NextDouble() * 0.7f, 0.3f + (float)rnd.NextDouble() * 0.7f, 0.3f + (float)rnd.NextDouble() * 0.7f);
            // The plain sky is 60% of the drawn colour. For example, (0.5, 0.8, 1.0) becomes (0.3,
            // 0.48, 0.6).
            SkyColour = new Vector4(sky * 0.6f, 1f);
            // The vivid sky keeps the hue but is scaled to length 1.5. For example, (0.5, 0.8,
            // 1.0) has length about 1.375 and becomes about (0.55, 0.87, 1.09).
            SkyColourVivid = new Vector4(Vector3.Normalize(sky) * 1.5f, 1f);
            WarpGatePods.Clear();
            HasWarpGates = hasWarpGates;
            // The gates sit at X 0.25 and 0.75, both at Y 0.5, and are placed at the current spin.
            WarpGate1BoundingSphere = new BoundingSphere(GetSurfacePoint(new Vector2(0.25f, 0.5f)), WARP_GATE_RADIUS);
            WarpGate2BoundingSphere = new BoundingSphere(GetSurfacePoint(new Vector2(0.75f, 0.5f)), WARP_GATE_RADIUS);
        }

        /// <summary>
        /// The world point of a surface position at this moment's spin.
        /// </summary>
        public Vector3 GetSurfacePoint(Vector2 positionXY)
        {
            // Of the returned vector, Y becomes a tilt about Z and X a turn added to the planet's
            // spin about Y. Z is not used here.
            Vector3 ppo = GameEntityStandard.GetPlanetPosOrientationFromPositionXY(positionXY);
            // A point Radius above the centre is first tilted about Z, then turned about Y with
            // the spin, then moved by Position. XNA applies the product left to right.
            return Vector3.Transform(new Vector3(0, Radius, 0), Matrix.CreateRotationZ(ppo.Y) * Matrix.CreateRotationY(Rotation + ppo.X)) + Position;
        }
        #endregion
        /* ------------------------------------------------- */
        #region Game Loop
        public override void Update(GameTime gameTime)
        {
            // Scaled by elapsed seconds, so the spin rate does not depend on frame rate.
            Rotation += ROTATION_SPEED * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (Rotation > MathHelper.TwoPi)
            {
                Rotation -= MathHelper.TwoPi;
            }
            // Without gates this per-frame recalculation is skipped, and the spheres stay where
            // Reset put them.
            if (HasWarpGates)
            {
                // The gates turn with the planet.
                WarpGate1BoundingSphere = new BoundingSphere(GetSurfacePoint(new Vector2(0.25f, 0.5f)), WARP_GATE_RADIUS);
                WarpGate2BoundingSphere = new BoundingSphere(GetSurfacePoint(new Vector2(0.75f, 0.5f)), WARP_GATE_RADIUS);
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Depth testing and writing are switched on so the planet hides what lies behind it
            // and is hidden by what is in front.
            GraphicsDevice.RenderState.DepthBufferEnable = true;
            GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            // The world matrix scales by Radius, spins by Rotation, then moves to Position. This
            // order keeps the scale and spin about the planet's own centre.
            Render.DrawModel(RGC, PlanetModel, Matrix.CreateScale(Radius) * Matrix.CreateRotationY(Rotation) * Matrix.CreateTranslation(Position), Position);
            base.Draw(gameTime);
        }
        #endregion
    }
}
