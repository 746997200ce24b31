/*
 * Holds a perspective camera: LookAt turns it to face a point as seen from its current Position,
 * and Update rebuilds the view as the inverse of its rotation-then-translation world matrix and
 * the projection from FOV given in degrees. The aspect ratio is read from the viewport once, at
 * construction, and Position should be set before LookAt.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Reactor.Rendering;
namespace Reactor.Objects {
public class Camera : BaseObject3D
{
    public float FOV = 45;
    public float nearPlane = 10;
    public float farPlane = 1520000;
    public Matrix view;
    public Matrix projection;
    public float aspectRatio;
    public Vector3 Target;

    public Camera()
        : base()
    {
        aspectRatio = Reactor.Rendering.Render.g_GraphicsDevice.Viewport.AspectRatio;
        Target = Vector3.Zero;
    }

    public void LookAt(Vector3 newTarget)
    {
        Target = newTarget;
        Matrix lookatMatrix = Matrix.CreateLookAt(Position, newTarget, Vector3.Up);

        SetRotation(Quaternion.CreateFromRotationMatrix(Matrix.Invert(lookatMatrix)));
    }

    public override void Update(float dt)
    {
        base.Update(dt);

        view = Matrix.Invert(Matrix.CreateFromQuaternion(rotation) * Matrix.CreateTranslation(Position));
        projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(FOV), aspectRatio, nearPlane, farPlane);
    }
}
}
