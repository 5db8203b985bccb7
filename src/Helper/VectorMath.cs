using System;
using Microsoft.Xna.Framework;

namespace Labs.Games.RGC.Helper
{
    public static class VectorMath
    {
        /// <summary>
        /// Heading from (x1, y1) to (x2, y2), in 0..2π.
        /// </summary>
        public static float GetOrientation(float x1, float y1, float x2, float y2)
        {
            float angle = (float)Math.Atan2(y2 - y1, x2 - x1);
            if (angle < 0)
            {
                angle += MathHelper.TwoPi;
            }
            return angle;
        }

        /// <summary>
        /// Angles that turn the up axis towards 'to' as seen from 'from': X about the up axis,
        /// Y away from it. Adding π to X gives a planet position orientation.
        /// </summary>
        public static Vector3 GetLookAtAngles(Vector3 from, Vector3 to)
        {
            Vector3 d = to - from;
            float length = d.Length();
            float pitch = length > 0 ? (float)Math.Acos(MathHelper.Clamp(d.Y / length, -1f, 1f)) : 0f;
            return new Vector3((float)Math.Atan2(-d.Z, d.X), pitch, 0f);
        }
    }
}
