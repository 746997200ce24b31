/*
 * Reads the mouse as a single touch point. Mouse pixels are divided by the renderer's width and
 * height offsets to get virtual coordinates, and a pressed left button counts as touching.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Reactor.Rendering;

namespace Reactor.Input
{
    public class TouchResponse
    {
        public bool isTouching;
        public Point Position;

        public TouchResponse() {}
    }
    public static class Touch
    {
        public static TouchResponse GetTouchResponse()
        {
            TouchResponse response = new TouchResponse();
            MouseState mouse = Mouse.GetState();
            // For example, with a width offset of 2, a mouse X of 800 maps to virtual X 400; the
            // casts truncate fractions.
            response.Position = new Point((int)(mouse.X / Render.g_Render.GetWidthOffset()), (int)(mouse.Y / Render.g_Render.GetHeightOffset()));
            response.isTouching = (mouse.LeftButton == ButtonState.Pressed);
            return response;
        }
        public static Point GetMousePosition()
        {
            MouseState mouse = Mouse.GetState();
            // Divides by the render scale, as GetTouchResponse does, to give virtual coordinates.
            Point p = new Point((int)(mouse.X / Render.g_Render.GetWidthOffset()), (int)(mouse.Y / Render.g_Render.GetHeightOffset()));
            return p;
        }
    }
}
