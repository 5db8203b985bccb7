using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Labs.Games.RGC.Entity;

namespace Labs.Games.RGC.Components
{
    // SKELETON: replaced by the enemies work (issue 6).
    public class Lander : GameEntity
    {
        public enum Types { Lander, Mutant };
        public enum FlightModes { Seek, PickUp, MutantAttack };
        public Types Type { get; set; }
        public FlightModes FlightMode { get; set; }
        public double Life { get; set; }
        public GameEntity Target { get; set; }
        public MotherShip ParentMotherShip { get; set; }
        public Model LanderModel { get; set; }
        public Model MutantModel { get; set; }
        public Model LanderLegModel { get; set; }
        public Model MutantLegModel { get; set; }
        public Lander(RailGunCharlie rgc, Types type) : base(rgc) { Type = type; }
        public void Reset(Vector2 positionXY, Planetoid planet) { Enabled = true; Visible = true; Life = 1; PositionXY = positionXY; AssociatedPlanetoid = planet; FlightMode = FlightModes.Seek; Type = Types.Lander; }
    }
}
