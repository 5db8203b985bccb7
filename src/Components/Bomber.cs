using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Labs.Games.RGC.Entity;

namespace Labs.Games.RGC.Components
{
    // SKELETON: replaced by the enemies work (issue 6).
    public class Bomber : GameEntity
    {
        public enum Types { Standard };
        public double Life { get; set; }
        public Model BomberModel { get; set; }
        public Model ThrustModel { get; set; }
        public NoxinGun NoxinGun { get; set; }
        public Bomber(RailGunCharlie rgc, Types type) : base(rgc) { }
        public void Reset(Vector2 positionXY, Planetoid planet) { Enabled = true; Visible = true; PositionXY = positionXY; AssociatedPlanetoid = planet; }
    }
}
