using Microsoft.Xna.Framework;

namespace Labs.Games.RGC.Components
{
    // SKELETON: replaced by the enemies work (issue 6).
    public class LaserBoltRenderer : DrawableGameComponent
    {
        public LaserBoltRenderer(RailGunCharlie game) : base(game) { }
        public void SetUpGameComponents() { }
        public void SpawnLaserBolt(Vector3 start, Vector3 target) { }
    }
}
