using Microsoft.Xna.Framework;

namespace Reactor.Objects
{
    public class CollisionResult2D
    {
        public Vector2 Intersection;
        public bool Intersects;
        /// <summary>
        /// Only ray and segment tests set this.
        /// </summary>
        public bool WillIntersect; // produced only by ray/ray segements
    }
}
