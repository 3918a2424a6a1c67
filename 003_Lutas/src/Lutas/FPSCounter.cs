/*
 * Draws a frames-per-second figure at (200, 20): Draw counts its own calls and, whenever the
 * seconds part of the total game time changes, publishes the count and restarts it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lutas
{
    public class FPSCounter : DrawableGameComponent
    {
        protected int lastTime = 0;
        protected int fps = 0;
        protected string displayFPS = "";
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;

        public FPSCounter(Game game, SpriteFont font) : base(game)
        {
            DrawOrder = ZOrder.FPS;
            spriteFont = font;
        }

        public override void Initialize()
        {
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Counting in Draw rather than Update measures frames actually rendered.
            fps++;
            // Seconds is the 0–59 part of the elapsed time, so any change from the stored value
            // marks that a new second has begun.
            if (lastTime != gameTime.TotalGameTime.Seconds)
            {
                displayFPS = fps.ToString();
                fps = 0;
                lastTime = gameTime.TotalGameTime.Seconds;
            }

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            spriteBatch.DrawString(spriteFont, displayFPS, new Vector2(200, 20), Color.White);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
