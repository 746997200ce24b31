/*
 * Holds one shared camera and gives the rest of the engine access to it, a per-frame update, and
 * its view and projection matrices. Initialize must run before any other member, because each
 * member reads the camera field. RunDebugCamera reads the keyboard and the first gamepad on each
 * call. It then moves or turns the camera by amounts scaled by the frame time dt.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Reactor.Objects;

#endregion

namespace Reactor.Managers
{
    public static class CameraManager
    {
        /// <summary>
        /// This field stays null until Initialize runs, and a second call replaces it with a fresh
        /// camera.
        /// </summary>
        static Camera camera;

        public static void Initialize()
        {
            camera = new Camera();
        }

        public static void Update(float dt)
        {
            camera.Update( dt );
        }

        public static Camera GetCamera()
        {
            return camera;
        }

        public static void RunDebugCamera( float dt )
        {
            KeyboardState keyState = Keyboard.GetState();

            // The rate is per unit of dt. For example, at dt = 0.016 a held W key moves 10000 ×
            // 0.016 = 160 units along local -Z.
            float moveRate = 10000.0f;

            if ( keyState.IsKeyDown( Keys.W ) )
            {
                camera.Translate_Local( new Vector3( 0, 0, -moveRate * dt ) );
            }

            if ( keyState.IsKeyDown( Keys.S ) )
            {
                camera.Translate_Local( new Vector3( 0, 0, moveRate * dt ) );
            }

            if ( keyState.IsKeyDown( Keys.A ) )
            {
                camera.Translate_Local( new Vector3( -moveRate * dt, 0, 0 ) );
            }

            if ( keyState.IsKeyDown( Keys.D ) )
            {
                camera.Translate_Local( new Vector3( moveRate * dt, 0, 0 ) );
            }

            // Rotate Up (+X)
            if ( keyState.IsKeyDown( Keys.Up ) )
            {
                // Up and Down turn about the camera-local right axis, while Left and Right turn
                // about the world up axis, each at 1.0 times dt.
                camera.Rotate_Local( Vector3.Right, 1.0f * dt );
            }

            // Rotate Down (-X)
            if ( keyState.IsKeyDown( Keys.Down ) )
            {
                camera.Rotate_Local( Vector3.Right, -1.0f * dt );
            }

            // Rotate Left (+Y)
            if (keyState.IsKeyDown ( Keys.Left) )
            {
                camera.Rotate_World(Vector3.Up, 1.0f * dt);
            }

            // Rotate Right (-Y)
            if (keyState.IsKeyDown ( Keys.Right ))
            {
                camera.Rotate_World(Vector3.Up, -1.0f * dt);
            }

            GamePadState gamePad = GamePad.GetState( PlayerIndex.One );

            if ( gamePad.Buttons.RightShoulder == ButtonState.Pressed )
            {
                // The tenfold boost affects only the left-stick move below, because the keyboard
                // moves above have already used the base rate.
                moveRate *= 10.0f;
            }

            // Stick X is negated so that pushing right gives a negative turn, the same way the
            // Right arrow key does.
            camera.Rotate_World( Vector3.Up, -gamePad.ThumbSticks.Right.X * dt );
            camera.Rotate_Local( Vector3.Right, gamePad.ThumbSticks.Right.Y * dt );

            // Stick Y is negated on Z so that pushing forward moves along local -Z like W. With
            // the bumper held at full forward and dt = 0.016, the move is 100000 × 0.016 = 1600
            // units.
            camera.Translate_Local( new Vector3( moveRate * gamePad.ThumbSticks.Left.X * dt, 0, -moveRate * gamePad.ThumbSticks.Left.Y * dt ) );
        }

        public static Matrix GetView()
        {
            return camera.view;
        }

        public static Matrix GetProjection()
        {
            return camera.projection;
        }
    }
}
