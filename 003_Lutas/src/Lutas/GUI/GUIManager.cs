/*
 * Runs a stack-based screen navigator as a game component: screens are registered by name through
 * Add, one of them is Current, and each move pushes the departing screen onto a back history or a
 * forward history. Each frame Update advances the optional background screen and the transition,
 * handles the Back action by restoring the last history entry, then updates Current. Draw renders
 * the background, the current screen and the transition overlay in that order. Initialize and
 * LoadContent must run before Add, because they create the screen collections and the
 * ContentManager that Add hands to each screen. A string-keyed store lets screens share objects.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Lutas.GUI
{
    public class GUIManager : DrawableGameComponent
    {
        public Screen BackgroundScreen { get; set; }
        public Screen Current { get; private set; }
        
        private SimpleInput inputManager;
        private Dictionary<string, Screen> dictScreens;
        /// <summary>
        /// Created at construction, unlike the other collections, so AddData and GetData work
        /// before Initialize.
        /// </summary>
        private Dictionary<string, object> dataStore = new Dictionary<string,object>();
        /// <summary>
        /// Back history: the top entry is the screen restored when Back is pressed.
        /// </summary>
        private Stack<Screen> previousScreens;
        /// <summary>
        /// Forward history, filled by MovePrevious so that MoveNext can return to a screen left
        /// with Back.
        /// </summary>
        private Stack<Screen> nextScreens;
        /// <summary>
        /// Optional; when null, moves switch instantly and Draw always draws Current.
        /// </summary>
        private ScreenTransition transition;

        /// <summary>
        /// Owned here: created in LoadContent, passed to every added screen, unloaded in Dispose.
        /// </summary>
        private ContentManager content;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Returns null when the key is absent or when the stored object is not a T, because the as
        /// cast yields null on a type mismatch.
        /// </summary>
        public T GetData<T>(string name) where T : class
        {
            object value;
            if (!dataStore.TryGetValue(name, out value))
            {
                return default(T);
            }
            else
            {
                return value as T;
            }
        }

        /// <summary>
        /// Overwrites any entry with the same name instead of throwing.
        /// </summary>
        public void AddData<T>(string name, T data)
        {
            dataStore[name] = data;
        }

        public GUIManager(Game game, SimpleInput input) : base (game)
        {
            inputManager = input;
        }

        public void SetTransition(ScreenTransition transition)
        {
            this.transition= transition;
        }

        public override void Initialize()
        {

            dictScreens = new Dictionary<string, Screen>();
            previousScreens = new Stack<Screen>();
            nextScreens = new Stack<Screen>();

            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(base.Game.GraphicsDevice);
            content = new ContentManager(Game.Content.ServiceProvider,Game.Content.RootDirectory);
            base.LoadContent();
        }

        protected override void Dispose(bool disposing)
        {
            foreach (var screen in dictScreens.Values)
            {
                screen.Dispose();
            }
            dictScreens.Clear();
            previousScreens.Clear();
            nextScreens.Clear();
            content.Unload();
            spriteBatch.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// The first screen added becomes Current without OnResume being called. Returns false for
        /// a screen instance that is already registered. A different screen whose Name is already
        /// taken makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public bool Add(Screen screen)
        {
            if (Current == null)
            {
                Current = screen;
            }
            screen.Manager = this;
            screen.DefaultInput = inputManager;
            
            if (dictScreens.ContainsValue(screen))
            {
                return false;
            }
            dictScreens.Add(screen.Name, screen);
            screen.LoadContent(content);
            return true;
        }

        /// <summary>
        /// Redo step: the outgoing screen goes onto the back history and the top of the forward
        /// history becomes Current. The transition receives the outgoing screen before Current
        /// changes, so it can snapshot it.
        /// </summary>
        private bool MoveNext()
        {

            if (nextScreens.Count == 0)
            {
                return false;
            }

            if (transition != null)
            {
                transition.PreviousScreen = Current;
                transition.Start();
            }

            previousScreens.Push(Current);
            Current.OnLeave();

            Current = nextScreens.Pop();
            Current.OnResume();

            

            return true;
        }

        /// <summary>
        /// Undo step used by the Back button: Current moves onto the forward history and the last
        /// back-history entry is restored. Returns false when there is nothing to go back to.
        /// </summary>
        private bool MovePrevious()
        {
            if (previousScreens.Count == 0)
            {
                return false;
            }

            if (transition != null)
            {
                transition.PreviousScreen = Current;
                transition.Start();
            }

            Current.OnLeave();
            nextScreens.Push(Current);

            Current = previousScreens.Pop();
            Current.OnResume();

            

            return true;
        }

        /// <summary>
        /// An unregistered name returns false and leaves Current and both histories untouched.
        /// </summary>
        public bool MoveTo(string name)
        {
            Screen screen;
            if (!dictScreens.TryGetValue(name, out screen))
            {
                return false;
            }

            return MoveTo(screen);
        }

        /// <summary>
        /// Unlike the redo and undo steps, this starts the transition only after the new screen has
        /// resumed. When there is no Current yet, nothing is pushed and the transition keeps
        /// whatever PreviousScreen it already had.
        /// </summary>
        private bool MoveTo(Screen screen)
        {
            if (Current != null)
            {
                previousScreens.Push(Current);
                Current.OnLeave();

                if (transition != null)
                {
                    transition.PreviousScreen = Current;
                }
            }
            
            Current = screen;
            Current.OnResume();

            if (transition != null)
            {
                transition.Start();
            }

            return true;
        }

        public override void Update(GameTime gameTime)
        {
            if (BackgroundScreen != null)
            {
                BackgroundScreen.Update(gameTime);
            }

            if (transition != null)
            {
                transition.Update(gameTime);
            }

            if (Current != null)
            {
                // The Back check runs before Current.Update, so on the frame Back is pressed the
                // restored screen is the one that gets updated.
                if (Current.AcceptDefaultBackButton &&
                    previousScreens.Count > 0 &&
                    inputManager.ButtonPressed(SimpleInput.KeyAction.Back))
                {
                    MovePrevious();
                }

                Current.Update(gameTime);
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // This runs before any batch begins because SlideTransition's PreDraw switches render
            // targets and draws its own batch, which has to finish first.
            if (transition != null && !transition.Completed)
            {
                transition.PreDraw();
            }

            if (BackgroundScreen != null)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                BackgroundScreen.Draw(spriteBatch);
                spriteBatch.End();
            }

            // Deferred mode draws in call order, so the transition overlay drawn after Current
            // appears on top of it.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Matrix.Identity);
            
            if (Current != null)
            {
                // A transition can hide the incoming screen by returning false from
                // DrawNextScreen.
                if(transition == null || transition.DrawNextScreen)
                {
                    Current.Draw(spriteBatch);
                }
            }
            

            if (transition != null && !transition.Completed)
            {
                transition.Draw(spriteBatch);
            }

            spriteBatch.End();

            

            base.Draw(gameTime);
        }
    }
}
