using Microsoft.Xna.Framework;

namespace Labs.Games.RGC.Components
{
    // SKELETON: replaced by the enemies work (issue 6).
    public class MotherShipRenderer : DrawableGameComponent
    {
        public MotherShipRenderer(RailGunCharlie game) : base(game) { }
        public void SetUpGameComponents() { }
        public void Reset() { }
        public MotherShip SpawnMotherShip(Vector2 positionXY) { return null; }
    }
}
