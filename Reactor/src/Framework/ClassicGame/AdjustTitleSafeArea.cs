using Reactor;
using Reactor.Rendering;
using Reactor.Objects;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Reactor.Framework.ClassicGame
{

    public class AdjustTitleSafeArea
    {
        /// <summary>
        /// This assumes we start 0,0 -> 640x480 VR
        /// </summary>
        
        // some content thats provided the xbox360 SDK for adjusting the title safe area
        Sprite titleSafeTexture;
        
        public PlayerIndex SigninIndex;
        public bool bIsActive;

        public float timeSinceButton = 0;

        public void LoadContent()
        {
            this.titleSafeTexture = new Sprite("ReactorContent/Images/TitleSafeAdjustment");
            this.titleSafeTexture.LoadContent();
            this.titleSafeTexture.CenterToScreen();
        }

        
        public void Update(float dt)
        {
            this.timeSinceButton+=dt;

            this.CheckInput(this.SigninIndex);
        }

       
        /// <summary>
        /// Assumes you are reading and adjusting the draw area of the render() this is for debugging on XBOX mostly, will never put in game. Should call after all drawing is done to handle everyhting
        /// render wise
        /// </summary>
        /// <param name="playerIndex"></param>
        public void CheckInput(PlayerIndex playerIndex)
        {

            // Debounces input: at least 0.3 seconds must pass between adjustments; each
            // adjustment resets the timer.
            if (this.timeSinceButton < 0.3f)
            {
                return;
            }
            GamePadState currentState = GamePad.GetState(playerIndex);


            if (!currentState.IsConnected)
            {
                return; // not connected
            }

            if (currentState.Buttons.B == ButtonState.Pressed)
            {
                this.bIsActive = false;
            }
         
            // The area is grown or shrunk by one pixel on each side, so it stays centred.
            if (currentState.DPad.Up == ButtonState.Pressed || currentState.ThumbSticks.Left.Y > 0.1f)
            {
                this.timeSinceButton = 0;
                Rectangle useRect = Render.g_Render.GetDrawArea();
                
                useRect.Y -= 1;
                useRect.Height += 2; 
                // Top edge limits: the Y offset stays within 0 to 119.
                if (useRect.Y >= 0)
                    Render.g_Render.SetDrawArea(useRect);
            }
            else if (currentState.DPad.Down == ButtonState.Pressed || currentState.ThumbSticks.Left.Y <-0.1f)
            {


                this.timeSinceButton = 0;
                Rectangle useRect = Render.g_Render.GetDrawArea();
               
                useRect.Y +=1;
                useRect.Height -= 2;

                if (useRect.Y < 120)
                    Render.g_Render.SetDrawArea(useRect);
            }

            if (currentState.DPad.Left == ButtonState.Pressed || currentState.ThumbSticks.Left.X <-0.1f)
            {
                this.timeSinceButton = 0;
                Rectangle useRect = Render.g_Render.GetDrawArea();
                useRect.X -=1;
                useRect.Width += 2;
                // Left edge limits: the X offset stays within 0 to 199; a limit hit returns early
                // and skips nothing after it.
                if (useRect.X < 0)
                    return;

                Render.g_Render.SetDrawArea(useRect);
                
            }

            else if (currentState.DPad.Right == ButtonState.Pressed || currentState.ThumbSticks.Left.X > 0.1f)
            {
                this.timeSinceButton = 0;
                Rectangle useRect = Render.g_Render.GetDrawArea();
                useRect.X += 1;
                useRect.Width -= 2;
                
                if (useRect.X >= 200)
                    return;

                Render.g_Render.SetDrawArea(useRect);
            }


        }

        public void Draw()
        {
            this.titleSafeTexture.Draw();
        }

    }

}
