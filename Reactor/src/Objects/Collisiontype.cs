#region Using Statements


#endregion

namespace Reactor.Objects
{
    /// <summary>
    /// Different Collision Types.
    /// </summary>
    public enum Collisiontype
    {
        /// <summary>
        /// The shape used to test this object for collisions.
        /// </summary>
        Polygon,
        Spherical,
        Box,
        Rectangular

    }

}
