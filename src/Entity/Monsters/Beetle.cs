using Microsoft.Xna.Framework.Graphics;
using Labs.Games.RGC.Components;

namespace Labs.Games.RGC.Entity.Monsters
{
    // SKELETON: replaced by the enemies work (issue 6).
    public class Beetle : GameEntity
    {
        public int Life { get; set; }
        public Model BodyModel { get; set; }
        public Model LegModel { get; set; }
        public Model ThrustModel { get; set; }
        public Beetle(RailGunCharlie rgc) : base(rgc) { }
        public void Reset(Planetoid planet, int seed) { AssociatedPlanetoid = planet; }
    }
}
