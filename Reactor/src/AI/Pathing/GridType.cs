/*
 * Names two grid kinds, air and ground, as a simple enumeration.
 */
#region Using Statements
#endregion

namespace Reactor.AI.Pathing
{
    public enum GridType
    {
        air,
        ground
    }
}
