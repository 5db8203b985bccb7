using Labs.Games.RGC.Entity;

namespace Labs.Games.RGC.Components
{
    // SKELETON: replaced by the enemies work (issue 6).
    public class MotherShip : GameEntity
    {
        public MotherShip(RailGunCharlie rgc) : base(rgc) { }
    }
}
