/*
 * Floating text label that rises from its base position and fades out over one second once loaded.
 * Load resets the timer and offset and makes the label visible. Update advances the alpha and
 * offset and hides the label when its time runs out. Draw centres the text on the current position
 * in the loaded color.
 */
using Microsoft.Xna.Framework;
using Reactor.Rendering;
using Reactor.Framework.ClassicGame;

namespace StellarAttack.Actors
{
    public class TextAnnouncement
    {
        public string Text;

        float announceTextOffset = 0;
        float announceTextGoal = -200;
        float announceTextSpeed = 100;
        float textColor;
        public float timeAlive;
        public bool bIsVisible;
        Vector2 basePosition;
        Color PlayerDrawColor;
        
        public TextAnnouncement()
        {

        }

        public void Load(string text, Vector2 position, Color playerColor)
        {
            this.Text = text;
            this.PlayerDrawColor = playerColor;
            this.basePosition = position;
            this.announceTextOffset = 0;

            this.bIsVisible = true;
            this.timeAlive = 0f;
        }

        public void Update(float dt)
        {
            if (!this.bIsVisible)
                return;

            this.timeAlive += dt;
            // The alpha factor falls linearly from 0.5 to 0 across the first second, so the drawn
            // alpha runs from 127 down to 0.
            this.textColor = MathHelper.Lerp(0.5f, 0f, this.timeAlive / 1.0f);
            if (this.timeAlive > 1f)
            {
                this.bIsVisible = false;
                return;
            }
            if (this.announceTextOffset > -200)
            {
                // Eases toward -200 by the fraction dt * 2 of the remaining gap. At 60 frames a
                // second the offset is only near -174 when the one-second limit hides the text.
                this.announceTextOffset = MathHelper.Lerp(this.announceTextOffset, this.announceTextGoal, dt * 2f);
                return;
            }
            this.bIsVisible = false;
        }

        public void Draw()
        {
            if (!this.bIsVisible)
                return;

            Vector2 size = ClassicMainGame.ScoreFontSmall.MeasureString(this.Text);
            size *= 0.5f;
            float scale = 1.0f;
           
           // The alpha comes from textColor scaled to the byte range, while RGB keeps the player
           // color.
           Color textC = new Color((int)this.PlayerDrawColor.R, (int)this.PlayerDrawColor.G, (int)this.PlayerDrawColor.B, (byte)(this.textColor * 255));

           Vector2 position = Vector2.Zero;
           position.X = this.basePosition.X;
           position.Y = this.basePosition.Y + this.announceTextOffset;
          

            Render.g_Render.DrawStringBorder(this.Text, ClassicMainGame.ScoreFontSmall, position, textC, 0f, size, scale, 1.3f, textC);
        }
    }

}
