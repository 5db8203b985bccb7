using Microsoft.Xna.Framework;
using Labs.Games.RGC.Entity;

namespace Labs.Games.RGC.Components
{
    // SKELETON: replaced by the enemies work (issue 6).
    public class ExplosionRenderer : DrawableGameComponent
    {
        public ExplosionRenderer(RailGunCharlie game) : base(game) { }
        public void SetUpGameComponents() { }
        public void SpawnCloudExplosion(Vector3 position, Vector4 colour, double life, float size) { }
        public void SpawnCloudExplosionbyIndex(Vector3 position, Vector4 colour, double life, float size, int index) { }
        public void SpawnCloudExplosionbyIndexAndScale(Vector3 position, Vector4 colour, double life, float size, int index, float scale) { }
        public void SpawnCloudExplosionbyIndexScalePositionXYandAltitude(Vector4 colour, double life, float innerBlast, int index, float scale, Vector2 positionXY, float altitude, GameEntity ge) { }
        public void SpawnCloudExplosionbyIndexScalePositionXYandAltitude(Vector4 colour, double life, float innerBlast, int index, float scale, Vector2 positionXY, float altitude) { }
        public void SpawnDiskExplosion(Vector3 position, float size) { }
        public void SpawnColumnExplosion(Vector3 position) { }
        public void SpawnTorusExplosion(Vector3 position) { }
        public void SpawnTorusExplosionByScale(Vector3 position, float scale, float growth) { }
    }
}
