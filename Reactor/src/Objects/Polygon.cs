using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using Reactor.Rendering;

namespace Reactor.Objects
{
    /// <summary>
    /// Polygon for separating-axis collision. Call Create after changing Points so that Edges and
    /// Center match them.
    /// </summary>
    public class Polygon
    {
        public Vector2 Offset = Vector2.Zero;
        public List<Vector2> Points = new List<Vector2>();
        public List<Vector2> Edges = new List<Vector2>();
        public Vector2 Center = Vector2.Zero;
        public float XScale = 1.0f;
        public float YScale = 1.0f;

        public Polygon()
        {

        }
        public void AddPoint(Vector2 point)
        {
            Points.Add(point);
        }
        public void ResetPoints()
        {
            Points.Clear();
        }
        /// <summary>
        /// Edges wrap from the last point back to the first. Center is the vertex average. With no
        /// points, Center becomes NaN from 0/0.
        /// </summary>
        public void Create()
        {
            Vector2 p1;
            Vector2 p2;
            float x = 0;
            float y = 0;
            Edges.Clear();
            for (int i = 0; i < Points.Count; i++)
            {
                // Store the points
                p1 = Points[i];
                if (i + 1 >= Points.Count)
                {
                    p2 = Points[0];
                }
                else
                {
                    p2 = Points[i + 1];
                }

                // Store the edge (the difference between the points)
                Edges.Add(p2 - p1);

                //get center calculation
                x += Points[i].X;
                y += Points[i].Y;

            }

            Center.X = x / Points.Count;
            Center.Y = y / Points.Count;
        }

        public void DrawPoints(bool bRespectAspectRatio)
        {
            foreach (Vector2 v in Points)
            {
                Rectangle dest = new Rectangle((int)(v.X + Offset.X), (int)(v.Y + Offset.Y), 5, 5);
                Render.g_Render.Draw(Sprite.blackTexture, new Rectangle(0, 0, 1, 1), dest, bRespectAspectRatio);
            }
        }

        /// <summary>
        /// Runs the same test as PolygonCollision but returns only whether the shapes overlap now.
        /// </summary>
        public bool PolygonCollisionLowMemory(Polygon collider, Vector2 velocity, Vector2 parentVelocity)
        {
            bool Intersects = true;
            bool WillIntersect = true;
            float minIntervalDisance = float.PositiveInfinity;
            Vector2 translationAxis = new Vector2();
            intPolyCollision(collider, velocity, parentVelocity, ref Intersects, ref WillIntersect, ref translationAxis, ref minIntervalDisance);
            return Intersects;
        }
        public CollisionResult2D PolygonCollision(Polygon collider, Vector2 velocity, Vector2 parentVelocity)
        {
            CollisionResult2D result = new CollisionResult2D();
            result.Intersects = true;
            result.WillIntersect = true;
            Vector2 translationAxis = new Vector2();
            float minIntervalDisance = float.PositiveInfinity;

            intPolyCollision(collider, velocity, parentVelocity, ref result.Intersects, ref result.WillIntersect, ref translationAxis, ref minIntervalDisance);

            if (result.WillIntersect)
            {
                // The minimum translation vector: the axis of least overlap scaled by that
                // distance, pointing from the collider toward this polygon.
                result.Intersection = translationAxis * minIntervalDisance;
            }

            return result;
        }

        /// <summary>
        /// Separating-axis test over the normals of both polygons' edges. Both flags must start
        /// true; an axis that separates the shapes clears them. parentVelocity is not used.
        /// </summary>
        private void intPolyCollision(Polygon collider, Vector2 velocity, Vector2 parentVelocity, ref bool Intersects, ref bool WillIntersect, ref Vector2 translationAxis, ref float minIntervalDisance)
        {
            // Get the edge count
            int edgeCountA = Edges.Count;
            int edgeCountB = collider.Edges.Count;

            // Store the edge we're testing in this variable
            Vector2 edge;

            // Loop through all the edges
            for (int edgeIndex = 0; edgeIndex < edgeCountA + edgeCountB; edgeIndex++)
            {
                // Get the current edge
                if (edgeIndex < edgeCountA)
                {
                    edge = Edges[edgeIndex];
                }
                else
                {
                    edge = collider.Edges[edgeIndex - edgeCountA];
                }

                // For each edge, the axis we are projecting on is the normal of the edge
                Vector2 axis = new Vector2(-edge.Y, edge.X);
                // A zero-length edge (repeated point) normalises to NaN, and every comparison on
                // that axis then fails.
                axis.Normalize();

                // We will be projecting both polygons onto the axis, 
                // making a one-dimensional interval that we will test for an overlap
                float minIntervalA = 0;
                float maxIntervalA = 0;
                float minIntervalB = 0;
                float maxIntervalB = 0;

                // Project both shapes onto the axis
                ProjectPolygon(axis, this, ref minIntervalA, ref maxIntervalA);
                ProjectPolygon(axis, collider, ref minIntervalB, ref maxIntervalB);

                // Check to see if the two intervals are overlapping
                if (IntervalDistance(minIntervalA, maxIntervalA, minIntervalB, maxIntervalB) > 0)
                    Intersects = false;

                // We will project the polygon point itself by the test velocity
                float velocityProjection = Vector2.Dot(axis, velocity);

                // Add the velocity to the projection
                if (velocityProjection < 0)
                {
                    minIntervalA += velocityProjection;
                }
                else
                {
                    maxIntervalA += velocityProjection;
                }

                // Do the same too all other points
                float intervalDistance = IntervalDistance(minIntervalA, maxIntervalA, minIntervalB, maxIntervalB);
                if (intervalDistance > 0)
                    WillIntersect = false;

                // If the polygons are not intesecting and won't intersect, exit the loop
                if (!Intersects && !WillIntersect) break;

                // Check if the current interval distance is the minimum one. If so store
                // the interval distance and the current distance.
                // This will be used to calculate the minimum translation vector
                intervalDistance = Math.Abs(intervalDistance);
                if (intervalDistance < minIntervalDisance)
                {
                    minIntervalDisance = intervalDistance;
                    translationAxis = axis;

                    // Flips the axis so it points from the collider toward this polygon, making
                    // the push separate them.
                    Vector2 d = Center - collider.Center;
                    if (Vector2.Dot(d, translationAxis) < 0)
                        translationAxis = -translationAxis;
                }
            }


        }
        /// <summary>
        /// Negative means the intervals overlap by that amount; positive is the gap. For example,
        /// [0,5] and [3,8] give 3 - 5 = -2.
        /// </summary>
        public float IntervalDistance(float minA, float maxA, float minB, float maxB)
        {
            if (minA < minB)
                return minB - maxA;
            else
                return minA - maxB;
        }

        /// <summary>
        /// Projections include Offset, but the centres used for direction do not. Throws when the
        /// polygon has no points.
        /// </summary>
        public void ProjectPolygon(Vector2 axis, Polygon polygon, ref float min, ref float max)
        {
            // To project a point on an axis use the dot product
            float d = Vector2.Dot(axis, polygon.Points[0] + polygon.Offset);
            min = d;
            max = d;
            for (int i = 0; i < polygon.Points.Count; i++)
            {
                d = Vector2.Dot((polygon.Points[i] + polygon.Offset), axis);
                if (d < min)
                    min = d;
                else if (d > max)
                    max = d;
            }
        }

    }
}
