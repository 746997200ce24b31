/*
 * Lists target platforms, and Invalid comes first, so it is the default value.
 */
#region Using Statements
#endregion

namespace Reactor.Rendering
{
    public enum TargetPlatform
    {
        Invalid,
        Xbox,
        WP7,
        Custom
    }
}
