namespace Labs.Games.RGC.AI
{
    // SKELETON: replaced by the enemies work (issue 6).
    static class Steering { }
}
