using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Lutas;
using Lutas.GUI;
using Lutas.Transition;
using Fireworks;

namespace PenaltyShootout
{
    /// <summary>
    /// This game component shows the credits screen and uses its state to indicate if it's finished or not.
    /// </summary>
    public class Credits : DrawableGameComponent
    {
        #region Constants
        /// <summary>
        /// num vertcal pixels to space each row of titles.
        /// </summary>
        private const int titleSpacing = 70;
        /// <summary>
        /// num vertcal pixels to space each row of credits.
        /// </summary>
        private const int creditSpacing = 70;
        #endregion

        #region Variables
        /// <summary>
        /// Content manager used to load the screen's files.
        /// </summary>
        private ContentManager content;
        /// <summary>
        /// Drawing class to access image files.
        /// </summary>
        private SpriteBatch spriteBatch;
        /// <summary>
        /// Font for titles, used to access font file.
        /// </summary>
        private SpriteFont spriteFontTitles;
        /// <summary>
        /// Font for credits, used to access font file.
        /// </summary>    
        private SpriteFont spriteFontCredits;
        /// <summary>
        /// Effect used for the fireworks fade.
        /// </summary>
        private Effect fadeEffect;
        /// <summary>
        /// Fireworks game component.
        /// </summary>
        private Fireworks.Fireworks fireworks;
        /// <summary>
        /// Background scroling game component.
        /// </summary>
        private ScrollingBackground background;
        /// <summary>
        /// title strings
        /// </summary>
        private string[] titles;
        /// <summary>
        /// credits strings
        /// </summary>   
        private string[] credits;
        /// <summary>
        /// rectangles areas containing the title strings
        /// </summary>   
        private Rectangle[] titleRects;
        /// <summary>
        /// rectangles areas containing the credits strings
        /// </summary>
        private Rectangle[] creditRects;
        /// <summary>
        /// back button pointer
        /// </summary>
        private PulseButton button;
        /// <summary>
        /// if finishedor not
        /// </summary>
        private State state;
        #endregion

        #region Properties

        /// <summary>
        /// Return the current state of the credits screen.
        /// </summary>
        public State CurrentState
        {
            get { return state; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// random generator used to launch the fireworks.
        /// </summary>
        private Random rnd = new Random();

        /// <summary>
        /// Constructor method which creates the credits screen.
        /// </summary>
        /// <param name="game">Parent game.</param>
        public Credits(Game game)
            : base(game)
        {
            // ZOrder.Credits decides where this screen draws relative to other components.
            DrawOrder = ZOrder.Credits;
        }


        /// <summary>
        /// Initialize game component. 
        /// Set up content, font, rectangle areas and scrolling background.
        /// </summary>
        public override void Initialize()
        {
            // This is a separate ContentManager sharing the game's services and root directory, so
            // its assets can be unloaded without touching Game.Content.
            content = new ContentManager(Game.Content.ServiceProvider, Game.Content.RootDirectory);

            // create a new batch for drawing
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);

            // load the spritefonts
            spriteFontTitles = content.Load<SpriteFont>("Score");
            spriteFontCredits = content.Load<SpriteFont>("Navigation");

            fadeEffect = content.Load<Effect>("fade");

            // Titles and credits pair up by index, so keep both arrays in the same order. The last
            // credit holds a newline and spans two lines.
            titles = new string[]{"Programming .....",
                                        "Level Design .....",
                                        "Music .....",
                                        "Sound Fx .....",
                                        "Additional Support",
                                        "Thanks to ....."};
            credits = new string[]{ "sAM rIVERS",
                                          "sAM rIVERS",
                                          "sYNOIZ (WWW.SYNOIZ.COM)",
                                          "sOUNDSNAP.COM",
                                          "jO bAKER",
                                          "kIM lANE\nmAX, j-p AND tOM"};

            titleRects = new Rectangle[titles.Length];
            // Each row sits 70 px below the previous one. Titles start at y=50 and credits at
            // y=80, so credit i is 30 px below title i; row 5 puts them at 400 and 430.
            titleRects[0] = new Rectangle(200, 50, 680, 600);
            for (int i = 1; i < titles.Length; i++)
            {
                titleRects[i] = new Rectangle(titleRects[i-1].X, 
                                                     titleRects[i-1].Y + titleSpacing,
                                                     titleRects[i-1].Width,
                                                     titleRects[i-1].Height);
            }
            background = new ScrollingBackground(Game, content.Load<Texture2D>("background2"));
            background.Initialize();

            creditRects = new Rectangle[credits.Length];
            creditRects[0] = new Rectangle(600, 80, 500, 600);
            for (int i = 1; i < credits.Length; i++)
            {
                creditRects[i] = new Rectangle(creditRects[i - 1].X,
                                                     creditRects[i - 1].Y + creditSpacing,
                                                     creditRects[i - 1].Width,
                                                     creditRects[i - 1].Height);
            }

            fireworks = new Fireworks.Fireworks(Game, fadeEffect);
            fireworks.Initialize();

            // The button is registered with Game.Components so it updates and draws on its own. It
            // is removed again when the screen finishes.
            Game.Components.Add(button = new PulseButton(Game, PulseButton.Button.B, PulseButton.StandardActions, new Vector2(1050, 600)));

            state = State.Showing;

            base.Initialize();
        }

        /// <summary>
        /// Update background, fireworks and check for the back input.
        /// </summary>
        /// <param name="gameTime">A snapshot of the timing values for the current frame.</param>
        public override void Update(GameTime gameTime)
        {
            //update backgroun
            if (background != null)
            {
                background.Update(gameTime);
            }

            //provide fireworks
            if (rnd.Next(100) == 1)
            {
                fireworks.AddFirework();
            }

            //check for user input events
            for (int i = 0; i < InputManager.NumControllers; i++ )
            {
                // Any connected pad pressing B or Back ends the screen.
                if (InputManager.Input.GP[i].IsConnected)
                {
                    if (InputManager.Input.GP[i].Buttons.B == ButtonState.Pressed || InputManager.Input.GP[i].Buttons.Back == ButtonState.Pressed)
                    {
                        Game.Components.Add(new FadeInOut(Game, true));
                        state = State.Finished;
                        Game.Components.Remove(button);
                    }
                }
            }

            //base
            base.Update(gameTime);
        }

        /// <summary>
        /// Draw the credits screen
        /// </summary>
        /// <param name="gameTime">A snapshot of the timing values for the current frame.</param>
        public override void Draw(GameTime gameTime)
        {
            //chekc for screen updates
            if(state != State.Finished)
                fireworks.DrawPreProcess();

            GraphicsDevice.Clear(Color.Black);
            fireworks.Draw(gameTime);

            // Additive blending lets black fireworks pixels add nothing over the background. The
            // 64×64 fireworks texture is stretched over the whole viewport.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            background.Draw(spriteBatch);
            spriteBatch.Draw(fireworks.GetTexture(), GraphicsDevice.Viewport.Bounds, Color.White);
            spriteBatch.End();
            
            // The text goes in a second batch with alpha blending so it sits on top of the
            // additive layer.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            
            for (int i = 0; i < titles.Length; i++)
            {
                TextDrawer.DrawText(spriteBatch, spriteFontTitles, titles[i], titleRects[i], TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.LightBlue);
            }
            for (int i = 0; i < credits.Length; i++)
            {
                // The credits use the title font. spriteFontCredits is only used for the BACK
                // label.
                TextDrawer.DrawText(spriteBatch, spriteFontTitles, credits[i], creditRects[i], TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Color.WhiteSmoke);
            }

            spriteBatch.DrawString(spriteFontCredits, "[ BACK ]", new Vector2(850, 580), Color.WhiteSmoke);

            spriteBatch.End();
            
            if (state == State.Finished)
            {
                Game.Components.Add(new FadeInOut(Game, true));
            }

            base.Draw(gameTime);
        }
        #endregion

        /// <summary>
        /// state of the credits screen.
        /// </summary>
        public enum State
        {
            /// <summary>
            /// Read by the owner through CurrentState.
            /// </summary>
            Showing,    //Set when the credits are showing.
            Finished    //Set when credits is ended
        }
    }
}
