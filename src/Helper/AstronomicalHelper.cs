using Microsoft.Xna.Framework;
namespace Labs.Games.RGC.Helper
{
    public class AstronomicalHelper
    {
        /// <summary>
        /// The numeric values follow the row order of StarTypes, so (int)code indexes that table;
        /// reorder both together.
        /// </summary>
        public enum StarCodes
        {
            O=0, B=1, A=2, F=3, G=4, K=5, M=6
        }


        /// <summary>
        /// Metres per astronomical unit and per light year. A float holds about 7 significant
        /// digits, so both are approximate.
        /// </summary>
        public const float AU = 149597860000.0f;
        public const float LY = 9460730500000000f;

        public static StarType[] StarTypes = new StarType[]
        {
            new StarType("O", 20, 100, new Vector3(0.5f,0.7f,1f), 10, 20, 0.01f), // huge and blue
            new StarType("B", 5, 20, new Vector3(0.6f,0.9f,1f), 5, 9, 0.05f), // quite big, slightly blue
            new StarType("A", 2, 5, new Vector3(1f,1f,0.9f), 2,  4, 0.1f), // medium, whitish
            new StarType("F", 1.2f, 2, new Vector3(1f,1f,0.4f), 1.1f, 2, 0.3f), // medium, yellowish
            new StarType("G", 1, 1.2f, new Vector3(1f,0.9f,0.3f), 1f, 1.2f, 0.8f), // average, yellow like sun
            new StarType("K", 0.5f, 0.8f, new Vector3(1f,0.7f,0f), 0.6f,  1, 0.9f), // smallish, begining to be orangeish
            new StarType("M", 0.5f, 0.8f, new Vector3(1f,0.5f,0f), 0.2f,  0.6f, 1f), // smallish to tiny orange
        };



    }

    
}
