/*
 * Stores control points and samples a Catmull-Rom curve through them, spreading amount across the
 * list by index.
 */
using Microsoft.Xna.Framework;

using System.Collections.Generic;

namespace Reactor.Objects
{
    public class SplinePath
    {


        #region Fields

        public List<Vector2> Points;


        #endregion

        #region Constructor
        public SplinePath()
        {
            Points = new List<Vector2>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Add point to Path
        /// </summary>
        /// <param name="point">Point to add</param>
        public void AddPoint(Vector2 point)
        {
            Points.Add(point);
        }

        public void ClearPoints()
        {
            Points.Clear();
        }

        public Vector2 GetPosition(float amount)
        {
            Vector2 Position = Vector2.Zero;
            // amount picks a segment by scaling with the point count. With 4 points and amount
            // 0.5, p1 to p4 are points 1, 2, 3 and 3 and the fraction is 0, so the result is point
            // 2. Indices are clamped to the list, and at least one point must exist or the
            // indexing throws.
            int index1 = (int)((this.Points.Count) * amount) - 1;

            // stops the bounding error
            if (index1 <0)
            {
                index1 = 0;
            }

            int index2 = (int)(Points.Count * amount);
            if (index2 < 0)
            {
                index2 = 0;
            }
            else if (index2 >= Points.Count-1)
            {
                index2 = Points.Count - 1;
            }
            Vector2 p1 = Points[index1++];
            if (index1>=Points.Count)
            {
                index1--;
            }

            Vector2 p2 = Points[index2];

            index1 = index2 + 1;
            if (index1 >= Points.Count)
            {
                index1 --;
            }
            Vector2 p3 = Points[index1++];
            if (index1 >= Points.Count)
            {
                index1--;
            }

            Vector2 p4 = Points[index1++];

            // The fractional part of amount times the count gives the position within the chosen
            // segment.
            float sectionAmount = (amount * Points.Count) % 1.0f;            

            Position = Vector2.CatmullRom(p1, p2, p3, p4, sectionAmount);

           

            return Position;
        }

        #endregion
    }
}
