/*
 * Update waits for A or B on the given input, each only when enabled, and records which button and
 * controller answered; from then on it polls that controller's raw gamepad state until the button
 * is up, then calls FinishDisplaying. With a null input it never answers and stays until
 * FinishDisplaying is called from outside.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lutas;
using Lutas.GUI;

namespace PenaltyShootout
{
    /// <summary>
    /// A message box over the game. Where it asks, A accepts (opens the marketplace) and B closes it;
    /// it removes itself from the game's components when the button that answered it is released.
    /// </summary>
    public class GameMessageBox : DrawableGameComponent
    {
        public enum MessageBoxTitle { None, Upgrade, Multiplayer }

        static readonly string[] Titles = { "", "Upgrade", "Multiplayer" };

        MessageBoxTitle title;
        SimpleInput input;
        string text;
        bool acceptButton;
        bool backButton;
        Buttons answer;
        /// <summary>
        /// -1 until answered; then the index of the controller that answered, used to index the
        /// gamepad states.
        /// </summary>
        int answeredBy = -1;

        SpriteBatch spriteBatch;
        SpriteFont font;
        Texture2D texOverlay;
        Texture2D texButtonA;
        Texture2D texButtonB;
        /// <summary>
        /// Centred on 1280 by 720: 240 + 800 + 240 = 1280 and 160 + 400 + 160 = 720.
        /// </summary>
        Rectangle box = new Rectangle(240, 160, 800, 400);

        public GameMessageBox(Game game, MessageBoxTitle title, SimpleInput input, string text, bool acceptButton, bool backButton)
            : base(game)
        {
            this.title = title;
            this.input = input;
            this.text = text;
            this.acceptButton = acceptButton;
            this.backButton = backButton;
            // A higher DrawOrder draws it after the pause menu, on top.
            DrawOrder = ZOrder.PauseMenu + 1;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Game.Content.Load<SpriteFont>("Group");
            texButtonA = Game.Content.Load<Texture2D>(@"XboxController\ButtonA");
            texButtonB = Game.Content.Load<Texture2D>(@"XboxController\ButtonB");
            // A 1 by 1 white texture, stretched over the box and tinted black at alpha 200 in
            // Draw.
            texOverlay = new Texture2D(GraphicsDevice, 1, 1);
            texOverlay.SetData(new Color[] { Color.White });
            // Wrapped once, to the box width less 40 pixels each side, matching the text rectangle
            // in Draw.
            text = TextDrawer.ChopWords(font, new Rectangle(0, 0, box.Width - 80, 0), text);
            base.LoadContent();
        }

        public void FinishDisplaying()
        {
            // Leaving Components stops the game updating and drawing it.
            Game.Components.Remove(this);
            Dispose();
        }

        protected override void UnloadContent()
        {
            // A box finished before the game has loaded (the save data's at start-up) never loaded its content
            if (spriteBatch != null)
            {
                spriteBatch.Dispose();
                texOverlay.Dispose();
            }
            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            int player;
            if (answeredBy != -1)
            {
                // As a system message box, it keeps the input until the button that answered it is released
                if (InputManager.Input.GP[answeredBy].IsButtonUp(answer))
                    FinishDisplaying();
            }
            else if (input != null)
            {
                // A is checked first, so if both are pressed in one frame A wins.
                if (acceptButton && input.ButtonPressed(SimpleInput.KeyAction.A, out player))
                {
                    SoundManager.instance.PlaySound("MenuConfirm");
                    answer = Buttons.A;
                    answeredBy = player;
                    // Helpers.ShowBuyMenu opens the marketplace only in trial mode with the Guide
                    // hidden.
                    Helpers.ShowBuyMenu(Game, (PlayerIndex)player, input);
                }
                else if (backButton && input.ButtonPressed(SimpleInput.KeyAction.B, out player))
                {
                    SoundManager.instance.PlaySound("menuselect");
                    answer = Buttons.B;
                    answeredBy = player;
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            spriteBatch.Draw(texOverlay, box, new Color(0, 0, 0, 200));
            // Titles is indexed by the enum's number, so it must keep the enum's order; None shows
            // an empty string.
            TextDrawer.DrawText(spriteBatch, font, Titles[(int)title], new Rectangle(box.X, box.Y + 20, box.Width, 60),
                TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Color.Gold);
            // Text area 720 by 220, from y 240 to 460, leaving the bottom 100 pixels of the box
            // for the buttons.
            TextDrawer.DrawText(spriteBatch, font, text, new Rectangle(box.X + 40, box.Y + 80, box.Width - 80, box.Height - 180),
                TextHorizontalAlignment.Center, TextVerticalAlignment.Center, Color.White);
            // With the box above, A sits at (440, 470) and B at (780, 470).
            if (acceptButton)
                spriteBatch.Draw(texButtonA, new Vector2(box.X + 200, box.Bottom - 90), Color.White);
            if (backButton)
                spriteBatch.Draw(texButtonB, new Vector2(box.Right - 260, box.Bottom - 90), Color.White);
            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
