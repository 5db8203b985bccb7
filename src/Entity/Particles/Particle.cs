namespace Labs.Games.RGC.Entity.Particles
{
    // SKELETON: replaced by the enemies work (issue 6).
    class Particle { }
}
