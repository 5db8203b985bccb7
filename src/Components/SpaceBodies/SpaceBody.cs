/*
 * SpaceBody is an abstract Entity for seeded celestial bodies, placed at the origin with zero
 * orientation and speed. It keeps its seed together with a PredictableRandomiser built from that
 * seed, so derived bodies can draw their random values from it. GravityConstant defaults to 1.
 * Initialize and Update only pass through to Entity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Labs.Games.RGC.Helper;

namespace Labs.Games.RGC.Components.SpaceBodies
{
    public abstract class SpaceBody : Entity
    {

        private float gravityConstant;
        private PredictableRandomiser randomiser;
        private string name;
        private int seed;

        public float GravityConstant { get { return gravityConstant; } set { gravityConstant = value; } }
        public PredictableRandomiser Randomiser { get { return randomiser; } set { randomiser = value; } }
        public string Name { get { return name; } set { name = value; } }
        public int Seed { get { return seed; } set { seed = value; } }

        public SpaceBody(RailGunCharlie game, int seed) : base(game, Vector3.Zero, Vector3.Zero, 0)
        {
            this.seed = seed;
            Randomiser = new PredictableRandomiser(seed);
            GravityConstant = 1;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}
