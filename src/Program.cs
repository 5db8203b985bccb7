namespace Labs.Games.RGC
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (RailGunCharlie game = new RailGunCharlie())
            {
                game.Run();
            }

        }
    }
#endif
}
