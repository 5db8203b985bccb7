/*
 * PerlinNoiseCalculator2D samples seeded 2D noise. Noise reads a lattice value from the randomiser
 * by row-major index, SmoothNoise blurs it over its 3×3 neighbourhood, and InterpolatedNoise
 * cosine-blends the four surrounding smoothed points. PerlinNoise_2D sums five octaves, each at
 * double the frequency and a quarter of the weight of the one before, and divides by the total
 * weight. GetTextureValueAt clamps the position to the grid and scales the result by Amplitude.
 */
using Microsoft.Xna.Framework;
using System;

namespace Labs.Games.RGC.Helper
{
    public class PerlinNoiseCalculator2D
    {

        private PredictableRandomiser preRandom;
        private Point widthHeight;
        private Vector2 maxWidthHeight;
        private float amplitude;

        public PredictableRandomiser Randomiser { get { return preRandom; } set { preRandom = value; } }
        /// <summary>
        /// Setting WidthHeight also refreshes MaxWidthHeight, which is the upper bound used for
        /// clamping.
        /// </summary>
        public Point WidthHeight { get { return widthHeight; } set { widthHeight = value; maxWidthHeight = new Vector2((float)widthHeight.X, (float)widthHeight.Y); } }
        public Vector2 MaxWidthHeight { get { return maxWidthHeight; } }
        public float Amplitude { get { return amplitude; } set { amplitude = value; } }

        public PerlinNoiseCalculator2D(Point widthHeight, float amplitude, int seed)
        {
            Randomiser = new PredictableRandomiser(seed);
            WidthHeight = widthHeight;
            Amplitude = amplitude;
        }

        public float GetTextureValueAt(Vector2 position)
        {
            // The clamp is inclusive, so x may equal the width and y may equal the height.
            position = Vector2.Clamp(position, Vector2.Zero, MaxWidthHeight);
            return PerlinNoise_2D(position) * Amplitude;
        }

        private float Noise(int x, int y)
        {
            // With width 10, the point (3, 2) reads index 2 × 10 + 3 = 23.
            return Randomiser.GetRandomValue(y * WidthHeight.X + x);
        }

        private float SmoothNoise(float ix, float iy)
        {
            // The cast truncates toward zero, dropping the fraction.
            int x = (int)ix;
            int y = (int)iy;
            // The weights are 1/16 for each corner, 1/8 for each side and 1/2 for the centre,
            // totalling 1.25, so a flat field of value v returns 1.25v.
            float corners = (Noise(x - 1, y - 1) + Noise(x + 1, y - 1) + Noise(x - 1, y + 1) + Noise(x + 1, y + 1)) / 16;
            float sides = (Noise(x - 1, y) + Noise(x + 1, y) + Noise(x, y - 1) + Noise(x, y + 1)) / 8;
            float centre = Noise(x, y) / 2;
            return corners + sides + centre;
        }

        private float InterpolatedNoise(float x, float y)
        {
            // For x = 3.7, the integer part is 3 and the fractional part is 0.7.
            float integer_X = (int)x;
            float fractional_X = x - integer_X;

            float integer_Y = (int)y;
            float fractional_Y = y - integer_Y;

            float v1 = SmoothNoise(integer_X, integer_Y);
            float v2 = SmoothNoise(integer_X + 1, integer_Y);
            float v3 = SmoothNoise(integer_X, integer_Y + 1);
            float v4 = SmoothNoise(integer_X + 1, integer_Y + 1);
            // The code blends along X on both rows first and then blends the two results along Y.
            float i1 = Interpolate(v1, v2, fractional_X);
            float i2 = Interpolate(v3, v4, fractional_X);

            return Interpolate(i1, i2, fractional_Y);
        }

        private float Linear_Interpolate(float a, float b, float x)
        {
            return a * (1 - x) + b * x;
        }

        private float Interpolate(float a, float b, float x)
        {
            return Cosine_Interpolate(a, b, x);
        }
        /// <summary>
        /// f = (1 − cos(πx)) / 2 gives 0 at x = 0, 0.5 at x = 0.5 and 1 at x = 1, with a flat slope
        /// at both ends so neighbouring cells join smoothly.
        /// </summary>
        private float Cosine_Interpolate(float a, float b, float x)
        {
            double ft = x * (double)MathHelper.Pi;
            float f = (float)(1 - System.Math.Cos(ft)) * .5f;
            return a * (1 - f) + b * f;
        }

        private float PerlinNoise_2D(Vector2 position)
        {
            float total = 0;
            float p = persistence;
            // n is 4 and the loop bound is inclusive, so octaves 0 to 4 run, which is five in all.
            float n = Number_Of_Octaves - 1;
            float frequency;
            float amplitude;
            
            float amplitudeSum = 0;
            // With 5 octaves and persistence 0.25, frequencies run 1, 2, 4, 8, 16 and amplitudes
            // run 1, 0.25, 0.0625 and so on, so amplitudeSum comes to about 1.332.
            for (float i = 0; i <= n; i++)
            {
                frequency = (float)System.Math.Pow(2, i);
                amplitude = (float)System.Math.Pow(p, i);

                amplitudeSum = amplitudeSum + amplitude;
                total = total + InterpolatedNoise(position.X * frequency, position.Y * frequency) * amplitude;
            }

            // Dividing by the summed weights makes the result a weighted average of the octaves,
            // not a raw sum.
            return total / amplitudeSum;
        }

        /// <summary>
        /// Field initialisers run before the constructor body, so these values are set before any
        /// noise is sampled.
        /// </summary>
        private float persistence = 1f / 4f;
        private float Number_Of_Octaves = 5;
    }
}
