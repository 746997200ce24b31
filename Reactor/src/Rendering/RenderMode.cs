/*
 * Selects between alpha and additive as the two rendering modes.
 */
#region Using Statements
#endregion

namespace Reactor.Rendering
{
    public enum RenderMode
    {
        Alpha,
        Additive
    }
}
