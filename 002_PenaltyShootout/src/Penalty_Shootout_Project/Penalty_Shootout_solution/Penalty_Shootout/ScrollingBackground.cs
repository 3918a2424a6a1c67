using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PenaltyShootout
{
    /// <summary>
    /// A background texture that scrolls sideways over itself, wrapping round at its width.
    /// </summary>
    public class ScrollingBackground : GameComponent
    {
        /// <summary>
        /// pixels scrolled a second.
        /// </summary>
        private const float scrollSpeed = 40f;

        private Texture2D texture;
        private float offset;

        public ScrollingBackground(Game game, Texture2D texture)
            : base(game)
        {
            this.texture = texture;
        }

        public override void Initialize()
        {
            offset = 0f;
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // The offset is kept in [0, Width). At 40 pixels a second, a 1280 pixel texture wraps
            // every 32 seconds.
            offset = (offset + scrollSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds) % texture.Width;
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the texture twice side by side, moved left by the offset, so that it covers the screen as it wraps.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, new Vector2(-offset, 0), Color.White);
            // The second copy starts where the first ends. With an offset of 100 and a width of
            // 1280, the copies sit at -100 and 1180. The screen is covered only if the texture is
            // at least as wide as the screen.
            spriteBatch.Draw(texture, new Vector2(texture.Width - offset, 0), Color.White);
        }
    }
}
