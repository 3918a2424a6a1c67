/*
 * Shows a black screen with a white "Loading..." label as a menu screen, loading its font in
 * LoadContent and drawing on every Draw call; Update does nothing beyond the base Screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Lutas.GUI;
using Lutas;

namespace PenaltyShootout.Menu
{
    public class LoadingScreen : Screen
    {
        Game1 game;

        SpriteFont font;

        public LoadingScreen(Game1 game)
            : base("LoadingScreen")
        {
            this.game = game;
        }

        /// <summary>
        /// Always reports false, so this screen opts out of the base Screen's default back-button
        /// behaviour.
        /// </summary>
        public override bool AcceptDefaultBackButton
        {
            get { return false; }
        }

        public override void LoadContent(ContentManager content)
        {
            // The font must load here before Draw runs, since Draw uses it unchecked.
            font = content.Load<SpriteFont>("Group");

            base.LoadContent(content);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Clear the entire screen black while we load
            game.GraphicsDevice.Clear(Color.Black);
            // Fixed pixel position; it does not adapt to the viewport size.
            spriteBatch.DrawString(font, "Loading...", new Vector2(700, 500), Color.White);

            base.Draw(spriteBatch);
        }
    }
}
