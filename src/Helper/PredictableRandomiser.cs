/*
 * Maps an integer index and a seed to a repeatable value from 0 to 1, with no stored state between
 * calls. The same index and seed always give the same value. The scaled variants multiply that
 * value and, for the integer forms, truncate it. Test prints digit grids of the results for
 * several seeds.
 */
using System;

namespace Labs.Games.RGC.Helper
{
    public class PredictableRandomiser
    {
        public const int DEFAULT_SEED = 123456;

        private int seed;
        public int Seed 
        {
            get { return seed; }
            // Zero or negative seeds set through this property are replaced with the default.
            set { seed = value; if (seed <= 0) seed = DEFAULT_SEED; }
        }

        private int[] salt = new int[] { 561423741, 1232938012, 123378191, 972837911 };


        public PredictableRandomiser()
        {
            Seed = DEFAULT_SEED;
        }

        public PredictableRandomiser(int seed)
        {
            this.seed = seed;
        }

        public int GetRandomIntValueScaled(int index, int scale)
        {
            return (int)(GetRandomValue(index) * scale);
        }

        public float GetRandomValueScaled(int index, float scale)
        {
            return GetRandomValue(index) * scale;
        }


        public float GetRandomValue(int index)
        {
            int rval = index;
            for (int i = 0; i < salt.Length; i++)
            {
                // Each of the four salt rounds squares, mixes with the index and seed shifts, and
                // keeps only the low 24 bits.
                rval = ((rval * rval | index) ^ seed ^ (seed<<4) ^ ((-seed) <<4) ^ salt[i]) & 0xffffff;
            }

            // Dividing by 2^24 − 1 maps 0 to 0 and 0xFFFFFF to exactly 1, so the range is
            // inclusive at both ends.
            return rval / 16777215f;

        }


        /// <summary>
        /// The integer is truncated, so with scale 10 a result of 0.97 gives 9, and only exactly
        /// 1.0 gives 10.
        /// </summary>
        public int GetRandomValue(int index, int scale)
        {
            return (int)GetRandomValueScaled(index, scale);
        }



        public static void Test()
        {
            Console.Out.WriteLine("Predictable Ramdomizer Tests");
            for (int i = 0; i < 4; i++)
            {
                for (int d = 0; d < 2; d++)
                {
                    // + binds tighter than ^, so the seed is (2i²) ^ i²; for i = 2 that is 8 ^ 4 =
                    // 12.
                    PredictableRandomiser pr = new PredictableRandomiser(i*i+i*i^i*i);
                    Console.Out.WriteLine("Seed = "+ pr.Seed);
                    for (int x = 0; x < 5; x++)
                    {
                        Console.Out.Write(x + " :");
                        for (int y = 0; y < 50; y++)
                        {
                            int rv = (int)(Math.Round(pr.GetRandomValue(x * 50 + y),1) * 10);
                            // Rounding to one decimal can give 1.0, so 10 is clamped to 9 to keep
                            // one digit per value.
                            if (rv >= 10) rv = 9;
                            Console.Out.Write(rv);

                        }
                        Console.Out.WriteLine("");
                    }
                    
                }
            }
            
            
            Console.In.ReadLine();
        }


    }
}
