/*
 * Runs a small game with two text screens under GUIManager, a fade between them, and one Button
 * handled by UIElementManager. The input, screen and element managers are added as game
 * components, so base Update and Draw drive them. The game itself only reads the button's click
 * state after they have updated.
 */
using Lutas;
using Lutas.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LutasExample
{
    // A screen of text; Continue (Space, pad A or Start) moves on to the next screen, if it has one.
    // Back (Escape, pad B or Back) is GUIManager's own: it returns to the previous screen.
    class TextScreen : Screen
    {
        SpriteFont font;
        string text;
        string next;

        public TextScreen(string name, SpriteFont font, string text, string next) : base(name)
        {
            this.font = font;
            this.text = text;
            this.next = next;
        }

        public override void Update(GameTime gameTime)
        {
            // The last screen passes null, so Continue does nothing there and only Back leaves it.
            if (next != null && DefaultInput.ButtonPressed(SimpleInput.KeyAction.Continue))
                Manager.MoveTo(next);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Text is centred in a fixed 800 by 300 area at the top left, whatever the window
            // size.
            TextDrawer.DrawText(spriteBatch, font, text, new Rectangle(0, 0, 800, 300),
                TextHorizontalAlignment.Center, TextVerticalAlignment.Center, Color.White);
        }
    }

    class ExampleGame : Game
    {
        GUIManager gui;
        UIElementManager ui;
        Button button;
        int clicks;

        public ExampleGame()
        {
            // The manager registers itself with the game when it is constructed, so it needs no
            // field.
            new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
        }

        protected override void Initialize()
        {
            var input = new SimpleInput(this, (PlayerIndex)(-1));
            Components.Add(new InputManager(this, InputManager.EnabledInput.Keyboard | InputManager.EnabledInput.Controller));
            Components.Add(input);
            // GUIManager is given the same SimpleInput instance that is added as a component.
            Components.Add(gui = new GUIManager(this, input));
            Components.Add(ui = new UIElementManager(this));
            base.Initialize();
        }

        protected override void LoadContent()
        {
            var font = Content.Load<SpriteFont>("Font");
            gui.SetTransition(new FadeTransition(this, Color.Black));
            gui.Add(new TextScreen("Title", font, "Lutas example\nSpace: next screen", "Second"));
            gui.Add(new TextScreen("Second", font, "Second screen\nEscape: back", null));

            // A one-pixel texture of a single colour serves as the button's background.
            var texture = new Texture2D(GraphicsDevice, 1, 1);
            texture.SetData(new[] { Color.DarkSlateBlue });
            ui.Add(button = new Button(new Rectangle(300, 340, 200, 60), texture) { Font = font, Text = "Click me", TextColour = Color.White });
        }

        protected override void Update(GameTime gameTime)
        {
            // Components update first, so Clicked already reflects this frame's input.
            base.Update(gameTime);
            if (button.Clicked)
                button.Text = "Clicked " + ++clicks;
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            // Clearing before base.Draw lets the components draw over the background.
            base.Draw(gameTime);
        }
    }

    static class Program
    {
        static void Main()
        {
            using (var game = new ExampleGame())
                game.Run();
        }
    }
}
