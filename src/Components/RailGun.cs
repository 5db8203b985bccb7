using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Labs.Games.RGC.Entity;

namespace Labs.Games.RGC.Components
{
    // SKELETON: replaced by the player work (issue 4).
    public class RailGun : GameEntity
    {
        public bool CameraToggle { get; set; }
        public List<LaserBolt> LaserBolts { get; set; }
        public int Lives { get; set; }
        public int SmartBombs { get; set; }
        public float VibroAmount { get; set; }
        public GameEntity RailGunGameEntity { get { return this; } }
        public Vector3 PlanetaryPosition { get { return AbsolutePosition - AssociatedPlanetoid.Position; } }
        public RailGun(RailGunCharlie rgc) : base(rgc) { LaserBolts = new List<LaserBolt>(); }
        public void SetUpGameComponents() { }
        public void HitSomething() { Lives--; }
        public void NewGame()
        {
            Lives = 3; SmartBombs = 3; AssociatedPlanetoid = RGC.Planet; Enabled = true; Visible = true;
            PositionXY = new Vector2(0.5f, 0.5f); Altitude = 100f;
            TranslatePositionXY(); CalculateOrientationToPlanet(); CalculateAbsolutePosition();
            BoundingSphere = new BoundingSphere(AbsolutePosition, 100f);
            RGC.ScoreManager.Reset();
        }
    }
}
