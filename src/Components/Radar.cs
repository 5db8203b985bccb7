using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Labs.Games.RGC.Entity;

namespace Labs.Games.RGC.Components
{
    // SKELETON: replaced by the player work (issue 4).
    public class Radar : DrawableGameComponent
    {
        public List<GameEntity> GameEntities { get; set; }
        public Color ColourHighLight { get; set; }
        public Vector2 Position { get; set; }
        public Radar(RailGunCharlie game) : base(game) { GameEntities = new List<GameEntity>(); ColourHighLight = Color.Cyan; Position = new Vector2(100, 40); }
        public void SetUpGameComponents() { }
    }
}
