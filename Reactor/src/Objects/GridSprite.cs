/*
 * Sprite with an origin adjusted for grid placement. LoadContent anchors the origin at the
 * bottom-left corner plus the visual offset. SetGridVisualOffset recentres the origin and shifts
 * it by a fraction of half the texture size. Draw copies its offset onto its children.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Reactor.Objects
{
    public class GridSprite : Sprite
    {
        public GridSprite() { }
        public GridSprite(string _asset)
        {
            asset = _asset;
            LoadContent();
        }

        public override void LoadContent()
        {
            base.LoadContent();

            Origin.X = 0;
            Origin.Y = texHeight;

            Origin.X += Grid_VisualOffsetX;
            Origin.Y += Grid_VisualOffsetY;
        }
        public void SetGridVisualOffset(float x, float y)
        {
            // For example, a texture width of 64 with x 0.5 gives an offset of 16 and origin X 48.
            Grid_VisualOffsetX = (int)((texWidth / 2) * x);
            Grid_VisualOffsetY = (int)((texHeight / 2) * y);

            Origin.X = (texWidth / 2) + Grid_VisualOffsetX;
            Origin.Y = (texHeight / 2) + Grid_VisualOffsetY;
        }
        public override void Draw()
        {
            base.Draw();

            if (Children != null)
            {
                foreach (BaseObject obj in Children)
                {
                    // Every child must be a Sprite, or this cast throws.
                    Sprite spr = (Sprite)obj;
                    spr.Grid_VisualOffsetX = Grid_VisualOffsetX;
                    spr.Grid_VisualOffsetY = Grid_VisualOffsetY;
                    spr.Draw();
                }
            }
        }
    }
}
