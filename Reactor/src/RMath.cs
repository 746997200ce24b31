using System;
using Microsoft.Xna.Framework;
using Reactor.Maths;

namespace Reactor
{
    public static class RMath
    {
        private static System.Random rand = new System.Random();

        #region RandomGenerators
        public static int GetRandom(int min, int max)
        {
            // The upper bound is exclusive: GetRandom(0, 4) yields 0 to 3.
            return rand.Next(min, max);
        }

        #endregion

        /// <summary>
        /// Bounds are inclusive, and the check assumes X1 &lt;= X2 and Y1 &lt;= Y2. With swapped
        /// bounds it always returns false.
        /// </summary>
        public static bool Collide2D(Vector2 Point, float X1, float Y1, float X2, float Y2)
        {
            if (Point.X < X1) return false;
            if (Point.X > X2) return false;
            if (Point.Y < Y1) return false;
            if (Point.Y > Y2) return false;
            return true;
        }

        public static float RandomPercent(int min, int max)
        {
            int x = QuickRandom.GetRandInt(min, max);
            // The result is relative to max, not to the range. For min 0, max 100 and a draw of
            // 25, it returns 0.25. max must not be zero.
            return x / (float)max;
        }

        /// <summary>
        /// Generates a random vector with the specified min/max
        /// </summary>
        public static Vector3 RandomVector(int minX, int maxX, int minY, int maxY, int minZ, int maxZ)
        {
            return RandomVector(new Vector3(minX, minY, minZ), new Vector3(maxX, maxY, maxZ));
        }

        public static Vector3 RandomVector(Vector3 max)
        {
            // Gives a symmetric range, from -max to +max on each axis.
            return RandomVector(-max, max);
        }
        public static Vector3 RandomVector(int min, int max)
        {
            return RandomVector(Vector3.One * min, Vector3.One * max);
        }

        /// <summary>
        /// Bounds are ordered per axis, then truncated to int. Fractional limits are dropped, so
        /// 2.7 acts as 2.
        /// </summary>
        public static Vector3 RandomVector(Vector3 min, Vector3 max)
        {
            // Account for swapped min and max values
            if (min.X > max.X)
            {
                float tmp = min.X;
                min.X = max.X;
                max.X = tmp;
            }

            if (min.Y > max.Y)
            {
                float tmp = min.Y;
                min.Y = max.Y;
                max.Y = tmp;

            }

            if (min.Z > max.Z)
            {
                float tmp = min.Z;
                min.Z = max.Z;
                max.Z = tmp;
            }

            return new Vector3(QuickRandom.GetRandInt((int)min.X, (int)max.X),
                               QuickRandom.GetRandInt((int)min.Y, (int)max.Y),
                               QuickRandom.GetRandInt((int)min.Z, (int)max.Z));
        }

        // returns between min, max  by the flote percentage
        public static Vector4 Lerp(Vector4 min, Vector4 max, float percent)
        {
            // percent is not clamped. A value of 1.5 extrapolates past max.
            return new Vector4(MathHelper.Lerp(min.X, max.X, percent),
                               MathHelper.Lerp(min.Y, max.Y, percent),
                               MathHelper.Lerp(min.Z, max.Z, percent),
                               MathHelper.Lerp(min.W, max.W, percent));
        }

        public static Vector3 Lerp(Vector3 min, Vector3 max, float percent)
        {
            return new Vector3(MathHelper.Lerp(min.X, max.X, percent),
                               MathHelper.Lerp(min.Y, max.Y, percent),
                               MathHelper.Lerp(min.Z, max.Z, percent));
        }

        public static Vector2 Lerp(Vector2 min, Vector2 max, float percent)
        {
            return new Vector2(MathHelper.Lerp(min.X, max.X, percent),
                               MathHelper.Lerp(min.Y, max.Y, percent));
        }

        #region GaussianBlur

        public static float ComputeGaussian(float n, float blurAmount)
        {
            float theta = blurAmount;

            return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta)) *
                           Math.Exp(-(n * n) / (2 * theta * theta)));
        }

        /// <summary>
        /// sampleCount must be odd: the centre tap plus sampleCount / 2 pairs. For 15, seven pairs
        /// fill indices 1 to 14. An even count would write one index past the end.
        /// </summary>
        public static GaussianData ComputeGaussianArray(float dx, float dy, int sampleCount, float blurAmount)
        {
            GaussianData data = new GaussianData();
            data.Offsets = new Vector2[sampleCount];
            data.Weights = new float[sampleCount];

            // The first sample always has a zero offset.
            data.Weights[0] = ComputeGaussian(0, blurAmount);
            data.Offsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.
            float totalWeights = data.Weights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.

            for (int i = 0; i < sampleCount / 2; i++)
            {
                // Store weights for the positive and negative taps.
                float weight = ComputeGaussian(i + 1, blurAmount);

                data.Weights[i * 2 + 1] = weight;
                data.Weights[i * 2 + 2] = weight;

                totalWeights += weight * 2;

                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly halfway between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nicely in between two texels.
                float sampleOffset = i * 2 + 1.5f;

                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                data.Offsets[i * 2 + 1] = delta;
                data.Offsets[i * 2 + 2] = -delta;
            }

            // Normalize the list of weights, so that they will always sum to one.
            for (int i = 0; i < data.Weights.Length; i++)
            {
                data.Weights[i] /= totalWeights;
            }
            return data;
        }

        public struct GaussianData
        {
            public float[] Weights;
            public Vector2[] Offsets;
        }
        #endregion 

        #region Linear distance and direction checks
        public static float getDistance(Point p1, Point p2)
        {
            float dx = (p1.X - p2.X) * (p1.X - p2.X);
            float dy = (p1.Y - p2.Y) * (p1.Y - p2.Y);
            float retval = (float)Math.Sqrt(dx + dy);
            return retval;
        }

        /// <summary>
        /// Angle is measured from "up", meaning negative screen Y, and turns clockwise. A p2
        /// straight to the right of p1 gives pi/2.
        /// </summary>
        public static float getAngle(Point p1, Point p2)
        {
            //be carefull, this is the order you def your point in
            float x = p2.X - p1.X;
            float y = p1.Y - p2.Y;
            return (float)Math.Atan2(x, y);
        }

        public static float getDistance(Vector2 p1, Vector2 p2)
        {
            float dx = (p1.X - p2.X) * (p1.X - p2.X);
            float dy = (p1.Y - p2.Y) * (p1.Y - p2.Y);
            float retval = (float)Math.Sqrt(dx + dy);
            return retval;
        }

        public static float getAngle(Vector2 p1, Vector2 p2)
        {
            //be carefull, this is the order you def your point in
            float x = p2.X - p1.X;
            float y = p1.Y - p2.Y;
            return (float)Math.Atan2(x, y);
        }

        /// <summary>
        /// Inverse of getAngle: angle 0 gives (0, -1) and pi/2 gives (1, 0).
        /// </summary>
        public static Vector2 getAngularUnitVector(float angle)
        {
            //don't forget how atan and friends works.
            //we want the right x sign for the resulting angle of p1p2
            // it's the matter of atan2
            Vector2 retval = new Vector2((float)Math.Sin(angle), -(float)Math.Cos(angle));
            return retval;
        }
        #endregion 
    }
}
