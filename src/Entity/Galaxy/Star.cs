/*
 * A GameEntity that only holds a Random seeded from the given seed, which Initialise can replace
 * with a new seed; its per-frame update does nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Labs.Games.RGC.Helper;

namespace Labs.Games.RGC.Entity.Galaxy
{
    public class Star : GameEntity
    {

        Random rnd;
        public Star(RailGunCharlie rgc, int seed) : base(rgc)
        {
            Initialise(seed);
        }

        public void Initialise(int seed)
        {
            this.rnd = new Random(seed);
        }

        public override void UpdateGameEntity(GameTime gameTime)
        {
           
        }
    }
}
