/*
 * Shows the game-over overlay. LoadContent loads and centres the sprite that DrawAdditive draws,
 * so it must run first, and Update grows textScale from its Reset value of 0.01 to 1 over about
 * one unit of dt.
 */
namespace StellarAttack.Actors.Scenes
{
    using Managers;
    using Microsoft.Xna.Framework.Graphics;
    using Reactor.Audio;
    using Reactor.Objects;
    using Reactor.Rendering;

    public class GameOverScene
    {
        private float textScale;
        private Sprite GameOverOverlay;

        public GameOverScene()
        {
        }

        public void Reset()
        {
            this.textScale = .01f;
        }

        public void LoadContent()
        {
            this.GameOverOverlay = new Reactor.Objects.Sprite("World/GameOverOverlay");
            this.GameOverOverlay.LoadContent();
            this.GameOverOverlay.CenterToScreen();
        }

        public void Update(float dt)
        {
            // The step can overshoot past 1, and the next check trims it back.
            if (this.textScale < 1)
            {
                this.textScale += dt;
            }

            if (this.textScale > 1)
            {
                this.textScale = 1;
            }
        }

        public void Draw()
        {

        }

        public void DrawAdditive()
        {
            this.GameOverOverlay.Draw();
        }
    }
}
