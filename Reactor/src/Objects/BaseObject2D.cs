/*
 * Adds a 2D heading stored as an angle in radians, where 0 faces up the screen toward negative Y,
 * and converts between that angle and direction vectors.
 */
using System;
using Microsoft.Xna.Framework;
using Reactor.Objects;

namespace Reactor.Objects
{
    public class BaseObject2D : BaseObject
    {

        private static Vector2 Up = new Vector2(0, -1);

        #region Transformation
        public float Rotation;

        // only for rigid objects
        public Polygon collisionHull;


        public override void Update(float dt)
        {
            base.Update(dt);
        }
        public Vector2 Get2DRotation()
        {
            // Rotation 0 gives (0, -1) and π/2 gives (1, 0), the inverse of Set2DRotation.
            return new Vector2((float)Math.Sin(Rotation), -(float)Math.Cos(Rotation));
        }

        public void Set2DRotation(Vector3 lookAt)
        {
            this.Set2DRotation(lookAt.X, lookAt.Y);
        }

        public void Set2DRotation(Vector2 lookAt)
        {
            this.Set2DRotation(lookAt.X, lookAt.Y);
        }
        
        public void Set2DRotation(float x, float y)
        {
            // Atan2(x, -y) maps the direction (1, 0) to π/2 and (0, -1) to 0, and the vector need
            // not be normalized.
            Rotation = (float)Math.Atan2(x, -y);
        }

        public void LookAt(float x, float y)
        {
            Vector3 lookAt = new Vector3(x, y,0) - Position;
            Set2DRotation(lookAt.X, lookAt.Y);
        }

        public void CenterToScreen()
        {
            SetPosition((float)Reactor.Rendering.Render.VirtualWidth / 2, (float)Reactor.Rendering.Render.VirtualHeight / 2, 0);
        }
       

        #endregion
    }
}
