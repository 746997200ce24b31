/*
 * Stores the given asset name in asset and passes each update and draw straight to BaseObject3D.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Reactor.Rendering;
namespace Reactor.Objects{
public class RModel : BaseObject3D
{
    public RModel(string Asset) { asset = Asset; }

    public override void Update(float dt)
    {
        base.Update(dt);        
    }

    public override void Draw()
    {
        base.Draw();
    }
}
}
