/*
 * Static helpers shared by game entities: pushing overlapping bounding spheres apart, circle tests
 * in XY space, and movement over the unit XY surface square, where X wraps and Y clamps with a
 * bounce. They also convert between XY coordinates and planet angles. Movement and pushes both
 * work on PositionXY, so a push changes where the next move starts.
 */
using System;
using Labs.Games.RGC.Entity;
using Labs.Games.RGC.Helper;
using Microsoft.Xna.Framework;

namespace Labs.Games.RGC.Helper
{
    public static class GameEntityStandard
    {
        public static bool ImperviousAdjustment(GameEntity ge1, GameEntity ge2)
        {
            return ImperviousAdjustment(ge1, ge2, true);
        }

        public static bool ImperviousAdjustment(GameEntity ge1, GameEntity ge2, bool adjust_ge2)
        {
            return ImperviousAdjustment(ge1, ge2, adjust_ge2, 1.0f);
        }

        /// <summary>
        /// The overlap depth is the sum of the radii minus the distance between sphere centres, in
        /// world units, divided by the first entity's planet circumference to give XY units. Each
        /// entity moves half of it, times scaleInc, along the XY line between them. For example,
        /// radii of 200 and 200 with centres 300 apart overlap by 100, which on a circumference of
        /// 10000 is 0.01, so each moves 0.005. With adjust_ge2 false only ge1 moves, and still by
        /// only half.
        /// </summary>
        public static bool ImperviousAdjustment(GameEntity ge1, GameEntity ge2, bool adjust_ge2, float scaleInc)
        {
            bool ret = false;

            if (ge1.BoundingSphere.Intersects(ge2.BoundingSphere))
            {
                ret = true;

                float amount =
                     ge2.BoundingSphere.Radius + ge1.BoundingSphere.Radius 
                    -
                    (ge2.BoundingSphere.Center-ge1.BoundingSphere.Center).Length();

                amount /= ge1.AssociatedPlanetoid.Circumference;

                Vector2 direction = ge2.PositionXY - ge1.PositionXY;

                // Coincident XY positions leave the direction zero, so nothing moves, but the
                // method still reports an overlap.
                if (direction != Vector2.Zero)
                {
                    direction.Normalize();
                }

                if (adjust_ge2)
                {
                    ge2.PositionXY += direction * (amount / 2f) * scaleInc;
                }

                ge1.PositionXY -= direction * (amount / 2f) * scaleInc;
            }
            return ret;
        }

        /// <summary>
        /// Both tests use a strict less-than, so points exactly on the boundary do not count.
        /// </summary>
        public static bool PositionXYIntersects(Vector2 point, float pointRadius, Vector2 target, float targetRadius)
        {
            if (Vector2.Distance(target, point) < (pointRadius + targetRadius))
            {
                return true;
            }
            return false;
        }

        public static bool PositionXYInside(Vector2 point, Vector2 target, float targetRadius)
        {
            if (Vector2.Distance(target, point) < targetRadius)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The reverse flag negates the stored acceleration itself, so the flip persists into later
        /// frames. The acceleration is passed by ref, so a bounce off a Y edge also flips it on the
        /// entity.
        /// </summary>
        public static void MovePositionXY(GameEntity ge, float timeFraction)
        {
            if (ge.ReverseXYAcceleration)
            {
                ge.PositionXYAcceleration = -ge.PositionXYAcceleration;
            }
            ge.PositionXY = MovePositionXY(ge.PositionXY, ref ge.PositionXYAcceleration, timeFraction);

            // An exact 0 or 1 means the move was clamped at an edge or the entity sits on one.
            // Each such frame spawns 1 to 3 cloud explosions of up to 0.75 life and 100 to 199
            // parts, with a sound for each when the player is close.
            if (ge.PositionXY.Y == 0.0f || ge.PositionXY.Y == 1.0f)
            {
                int count = 1 + ge.RGC.Rnd.Next(3);
                for (int i = 0; i < count; i++)
                {
                    double life = (ge.RGC.Rnd.NextDouble() * 0.75);
                    int partCount = 100 + ge.RGC.Rnd.Next(100);
                    ge.RGC.ExplosionRenderer.SpawnCloudExplosionbyIndexScalePositionXYandAltitude(ge.RGC.Planet.SkyColourVivid, life, 20f, 10, partCount, ge.PositionXY, ge.Altitude);
                    if (ge.DistanceToPlayer < ge.RGC.VisualDistance)
                    {
                        ge.RGC.SoundManager.PlayCue("basshit");
                    }
                }
            }

        }

        /// <summary>
        /// Y is clamped into [0, 1] and its acceleration reversed. X wraps by one unit, so -0.02
        /// becomes 0.98 and 1.03 becomes 0.03.
        /// </summary>
        public static Vector2 MovePositionXY(Vector2 positionXY, ref Vector2 positionXYAcceleration, float timeFraction)
        {
            Vector2 newPos = positionXY + (positionXYAcceleration * timeFraction);

            if (newPos.Y < 0.0f)
            {
                newPos.Y = 0.0f;
                positionXYAcceleration.Y = -positionXYAcceleration.Y;
            }
            else if (newPos.Y > 1.0f)
            {
                newPos.Y = 1.0f;
                positionXYAcceleration.Y = -positionXYAcceleration.Y;
            }

            if (newPos.X < 0.0f)
            {
                newPos.X += 1.0f;
            }
            else if (newPos.X > 1.0f)
            {
                newPos.X -= 1.0f;
            }
            return newPos;
        }

        public static void TranslatePositionXY(GameEntity ge)
        {
            ge.PlanetPosOrientation = GetPlanetPosOrientationFromPositionXY(ge.PositionXY);
        }

        /// <summary>
        /// X scales by TWO_PI, and Y maps linearly onto QUARTERPI up to QUARTERPI + HALFPI;
        /// GetPositionXYFromPlanetPosOrientation applies the inverse.
        /// </summary>
        public static Vector3 GetPlanetPosOrientationFromPositionXY(Vector2 positionXY)
        {
            return new Vector3(positionXY.X * GameEntity.TWO_PI, GameEntity.QUARTERPI + positionXY.Y * GameEntity.HALFPI, 0.0f);
        }

        public static Vector2 GetPositionXYFromPlanetPosOrientation(Vector3 ppo)
        {
            return new Vector2(ppo.X / GameEntity.TWO_PI, (ppo.Y - GameEntity.QUARTERPI) / (GameEntity.HALFPI));
        }

        public static Vector3 GetPlanetPosOrientationFromPositionXY(float x, float y)
        {
            return GetPlanetPosOrientationFromPositionXY(new Vector2(x, y));
        }


        /// <summary>
        /// Takes the look-at angles from the origin to position and adds PI to the X angle.
        /// </summary>
        public static Vector3 GetPlanetPosOrientationFromPosition(Vector3 position)
        {
            return Helper.VectorMath.GetLookAtAngles(Vector3.Zero, position) + new Vector3(GameEntity.PI, 0, 0);
        }

    }
}
