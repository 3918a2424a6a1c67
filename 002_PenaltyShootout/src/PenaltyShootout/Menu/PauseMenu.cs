/*
 * Runs an overlay pause menu as a drawable game component with three sliding items: Return, Toggle
 * and a third slot that can only be selected in trial mode. Update drives a state machine. During
 * Enter, a simulated vertical motion and per-item interpolation play out, and once the simulated
 * point falls back to the destination the menu moves to SelectItem. On every frame it also polls
 * input, moves the selection, and on Continue either sets Finished for the first two items or
 * opens the buy screen for the third. LoadContent must run before Draw, because it creates the
 * dimming overlay and loads the item and ball textures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Lutas.GUI;
using Lutas;

namespace PenaltyShootout
{
    public class PauseMenu : DrawableGameComponent
    {
        private SpriteBatch spriteBatch;
        private Texture2D texPauseMenu, texOverlay;
        private SpriteFont spriteFont;
        /// <summary>
        /// The highlight pulse. UpdatedSelectedText steps the scale by scaleChange per millisecond
        /// and bounces it between MinScale and MaxScale.
        /// </summary>
        private float selectedScaleSize = 1f, scaleChange = 0.0009f;
        /// <summary>
        /// The first two slots are indexed by MenuType and the purchase slot by the literal 2.
        /// Update, Draw and the selection bounds all assume exactly three entries.
        /// </summary>
        private MenuItem[] menuItems = new MenuItem[3];
        private MenuOption[] menuOptions;
        private float ballRotation;
        private Texture2D texBall, texMenu;
        private State state;
        private int selectedItem;
        private const float MaxScale = 1.1f;
        private const float MinScale = 0.9f;
        private const float TransitionTime = 800f; // millis
        private const float HorizontalTolerance = 5f; // px
        private const float InitialAccelerationY = 2500f;
        private const float InitialVelocity = -2000;
        private int cancelSelection;
        private bool allowBuyNow;
        private Rectangle overlayRect;
        private readonly int NumItems;
        private Vector2 destination, position, acceleration, velocity;
        private PulseButton buyButton;
        private const int textXOffset = 20;
        private const int textYOffset = 0;
        int textHeightDifference;
        int MaxX;
        Vector2 buyMenuCoords;
        private SimpleInput input;

        /// <summary>
        /// Exposes the state machine so a confirmed choice can be seen from outside once it reaches
        /// Finished.
        /// </summary>
        public State CurrentState { get { return state; } }
        public int SelectedItem { get { return selectedItem; } }

        /// <summary>
        /// Only stores arguments and seeds the motion. Items are laid out in Initialize and
        /// textures are loaded in LoadContent.
        /// </summary>
        public PauseMenu(Game game, SpriteBatch spBatch, Texture2D pauseMenu, SpriteFont font, MenuOption[] options, Vector2 dest, SimpleInput input, int height, int acceptCancel, bool acceptBuyNow, Vector2 buyMenuPos) : base(game)
        {
            this.spriteBatch = spBatch;
            this.texPauseMenu = pauseMenu;
            this.spriteFont = font;
            this.NumItems = options.Length;
            this.menuOptions = options;
            this.cancelSelection = acceptCancel;
            this.allowBuyNow = acceptBuyNow;
            this.input = input;

            this.destination = dest;
            // Starts at y = 750 below the destination, moving up at 2000 px/s against 2500 px/s²
            // of downward pull. Unflipped, it would peak near y = -50 after 0.8 s (750 - 1600 +
            // 800).
            this.position = new Vector2(destination.X, 750);
            this.velocity = new Vector2(0, InitialVelocity);
            this.acceleration = new Vector2(0, InitialAccelerationY);
            this.textHeightDifference = height;
            buyMenuCoords = buyMenuPos;
            DrawOrder = ZOrder.PauseMenu;
        }

        public override void Initialize()
        {
            state = State.Enter;
            if (texPauseMenu != null)
                MaxX = texPauseMenu.Width - 40;
            // Each item starts off-screen (left, right or below) with a full TransitionTime
            // budget. The destinations are stacked 53 px apart (437, 490, 543), and texRect picks
            // a 500x100 band of the menu text sheet.
            menuItems[(int)MenuType.Return] = new MenuItem
                {
                    dest = new Vector2(515, 437),
                    texRect = new Rectangle(0, 500, 500, 100),
                    pos = new Vector2(-500, 228),
                    TimeLeft = TransitionTime
                };
            menuItems[(int)MenuType.Toggle] = new MenuItem
                {
                    dest = new Vector2(515, 490),
                    texRect = new Rectangle(0, 300, 500, 100),
                    pos = new Vector2(1280, 281),
                    TimeLeft = TransitionTime
                };
            // The third slot starts below the screen at y = 1000, and Update sends it back there
            // when not in trial mode.
            menuItems[2] = new MenuItem
            {
                dest = new Vector2(515, 543),
                texRect = new Rectangle(0, 400, 500, 100),
                pos = new Vector2(390, 1000),
                TimeLeft = TransitionTime
            };

            base.Initialize();
        }

        /// <summary>
        /// Wraps each string in a plain MenuOption and keeps the order. An empty array gives an
        /// empty result.
        /// </summary>
        static public MenuOption[] DefaultMenuFromStrings(string[] options)
        {
            MenuOption[] ret = new MenuOption[options.Length];
            for (int i = 0; i != options.Length; i++)
            {
                ret[i] = new MenuOption(options[i]);
            }
            return ret;
        }

        protected override void LoadContent()
        {
            texBall = Game.Content.Load<Texture2D>("Menu\\BallSmall");
            texMenu = Game.Content.Load<Texture2D>("Menu\\MenuText1");
            // A 4x4 texture filled with 16 black pixels. Draw stretches it over the whole back
            // buffer to dim the scene behind the menu.
            texOverlay = new Texture2D(Game.GraphicsDevice, 4, 4);
            Color[] colors = new Color[16];
            for (int i = 0; i != 16; i++)
            {
                colors[i] = Color.Black;
            }
            texOverlay.SetData(colors);
            overlayRect = new Rectangle(0, 0, Game.GraphicsDevice.PresentationParameters.BackBufferWidth,
                                        Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
            base.LoadContent();
        }

        /// <summary>
        /// Removes buyButton from the game components if it exists, then frees the overlay texture
        /// that LoadContent created.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (buyButton != null)
            {
                Game.Components.Remove(buyButton);
            }
            texOverlay.Dispose();
            base.Dispose(disposing);
        }

        private void UpdatedSelectedText(GameTime gameTime)
        {
            // At 0.0009 per ms the scale crosses the 0.2 range in about 222 ms. The sign flips on
            // the step that overshoots, so the value can slip slightly past each bound.
            selectedScaleSize += scaleChange * (float) gameTime.ElapsedGameTime.TotalMilliseconds;
            if (selectedScaleSize > MaxScale || selectedScaleSize < MinScale)
            {
                scaleChange = -scaleChange;
            }
        }

        /// <summary>
        /// resolve our shaky movement
        /// </summary>
        private void ResolveMovement(float time)
        {
            // Semi-implicit Euler step: velocity is updated first and position then uses the new
            // velocity, so time must be in seconds.
            velocity = velocity + acceleration * time;
            position = position + velocity * time;
            // Reverses vertical acceleration once the point is more than 300 px above the
            // destination or more than 1500 px below it. The sign tests stop it from flipping
            // again on every frame while it stays outside that band.
            if (position.Y < destination.Y - 300 && acceleration.Y > 0)
            {
                acceleration.Y *= -1;
            }
            else if (position.Y > (destination.Y + 100 + 500 + 900) && acceleration.Y < 0)
            {
                acceleration.Y *= -1;
            }
            // The same reversal applies horizontally, with 5 px of tolerance on either side of
            // destination.X.
            if (position.X < destination.X - HorizontalTolerance && acceleration.X < 0)
            {
                acceleration.X *= -1;
            }
            else if (position.X > destination.X + HorizontalTolerance && acceleration.X > 0)
            {
                acceleration.X *= -1;
            }
        }

        public override void Update(GameTime gameTime)
        {
            TimeSpan elapsedTime = gameTime.ElapsedGameTime;
            float timeSeconds = (float)elapsedTime.TotalSeconds;
            float timeMillis = (float) gameTime.ElapsedGameTime.TotalMilliseconds;
            // Motion is integrated in every state. In SelectItem this does nothing, because Enter
            // has already zeroed velocity and acceleration.
            ResolveMovement(timeSeconds);
            if (buyButton != null && !Guide.IsTrialMode)
            {
                // no need for this button
                Game.Components.Remove(buyButton);
                buyButton = null;
            }
            // update whether "buy now" is available
            if (!Guide.IsTrialMode)
            {
                // Outside trial mode the third item is sent back off-screen, and a selection
                // sitting on it is reset to the first item.
                menuItems[2].dest = new Vector2(390, 1000);
                if (selectedItem > 1)
                    selectedItem = 0;
            }
            switch (state)
            {
                case State.Enter:
                    UpdatedSelectedText(gameTime);
                    for (int i = 0; i < menuItems.Length; i++)
                    {
                        // t = (800 - TimeLeft) / 800 is applied to the item's current position,
                        // not its start, so the motion eases out. At 400 ms a single frame covers
                        // half the remaining gap.
                        menuItems[i].TimeLeft -= timeMillis;
                        menuItems[i].pos = Vector2.Lerp(menuItems[i].pos, menuItems[i].dest,
                                                (TransitionTime - menuItems[i].TimeLeft)/TransitionTime);
                    }
                    // finished transition
                    if (position.Y > destination.Y - 20f && position.Y < destination.Y + 20f && velocity.Y > 0)
                    {
                        // no more movement
                        velocity = Vector2.Zero;
                        // Enter ends only while the point is falling (velocity.Y > 0) within 20 px
                        // of destination.Y.
                        acceleration = Vector2.Zero;
                        position.Y = destination.Y; // force exact positioning
                        state = State.SelectItem;
                    }
                    break;
                case State.SelectItem:
                    UpdatedSelectedText(gameTime);
                    break;
                case State.Exit:
                    // crash out
                    acceleration.Y += 250;
                    // In Exit, 250 is added to the vertical acceleration each frame until the
                    // point passes y = 750, and then the menu reports Finished.
                    if (position.Y > 750)
                    {
                        state = State.Finished;
                    }
                    break;
                case State.Finished:
                    break;
            }
            // Both input layers are refreshed before any of the ButtonPressed queries below.
            Lutas.InputManager.Input.Update(gameTime);
            input.Update(gameTime);

            // ball animation
            ballRotation = MathHelper.WrapAngle(ballRotation + 0.001f * timeMillis);
            // move down
            if (input.ButtonPressed(SimpleInput.KeyAction.Down))
            {
                selectedItem++;
                // The lowest reachable index is 2 in trial mode and 1 otherwise. The swoosh plays
                // only when the selection actually moved.
                int numAdjust = 1;
                if (!Guide.IsTrialMode) numAdjust++;
                if (selectedItem > menuItems.Length - numAdjust)
                {
                    selectedItem = menuItems.Length - numAdjust;
                }
                else
                {
                    SoundManager.instance.PlaySound("MenuSwoosh");
                }
            }
            if (input.ButtonPressed(SimpleInput.KeyAction.Up))
            {
                selectedItem--;
                // Clamps at the top item and, again, plays the sound only on a real move.
                if (selectedItem < 0)
                {
                    selectedItem = 0;
                }
                else
                {
                    SoundManager.instance.PlaySound("MenuSwoosh");
                }
            }
            int lastPlayer;
            // lastPlayer identifies the controller that pressed Continue, so the buy screen opens
            // for that player.
            if (input.ButtonPressed(SimpleInput.KeyAction.Continue, out lastPlayer))
            {
                SoundManager.instance.PlaySound("MenuConfirm");
                switch (selectedItem)
                {
                    // Return and Toggle both just end the menu; SelectedItem tells them apart.
                    case (int)MenuType.Return:
                        state = State.Finished;
                        break;
                    case (int) MenuType.Toggle:
                        state = State.Finished;
                        break;
                    // Acts only in trial mode and leaves state unchanged, so the menu stays open.
                    case 2:
                        if (Guide.IsTrialMode)
                        {
                            Helpers.ShowBuyMenu(Game, (PlayerIndex)lastPlayer, Game1.Input[lastPlayer]);
                        }
                        break;
                }
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            spriteBatch.Draw(texOverlay, overlayRect, new Color(255, 255, 255, 200));
            spriteBatch.Draw(texPauseMenu, new Vector2(200, 35), Color.White);

            foreach (MenuItem item in menuItems)
            {
                // Each item is drawn at half its 500x100 source size (250x50), at its animated
                // position.
                spriteBatch.Draw(texMenu, new Rectangle((int)item.pos.X, (int)item.pos.Y, 250, 50), item.texRect, Color.White);
            }
            // The ball sits 25 px in from the right end of the selected item and at its vertical
            // centre. It rotates about texture point (64,64) and is drawn at a quarter of its
            // size.
            spriteBatch.Draw(texBall, new Vector2(menuItems[selectedItem].pos.X + 250 - 25, menuItems[selectedItem].pos.Y + 25), null, Color.White, ballRotation,
                new Vector2(64, 64), .25f, SpriteEffects.None, 0);
            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Names the first two menuItems slots. Index 2 has no member and is used as a literal.
        /// </summary>
        private enum MenuType
        {
            Return = 0,
            Toggle = 1
        }

        public enum State
        {
            Enter,
            SelectItem,
            Exit,
            Finished
        }

        /// <summary>
        /// Per-item slide state: pos moves toward dest while TimeLeft counts down from
        /// TransitionTime in milliseconds.
        /// </summary>
        private struct MenuItem
        {
            public Vector2 pos, dest;
            public Rectangle texRect;
            public float TimeLeft;
        }
        /// <summary>
        /// Label pair for an entry. This base class sets both strings to the same text.
        /// </summary>
        public class MenuOption
        {
            public string selected;
            public string notSelected;
            public MenuOption(string itsName)
            {
                ChangeName(itsName);
            }
            protected void ChangeName(string itsName)
            {
                selected = itsName;
                notSelected = itsName;
            }
        }
        /// <summary>
        /// The label reads "name: on" or "name: off" and is rebuilt on each Toggle.
        /// </summary>
        public class ToggleMenuOption : MenuOption
        {
            private string name;
            private string on, off;
            private bool isOn;

            public ToggleMenuOption(string itsName, string onString, string offString, bool current) : base(itsName)
            {
                
                on = onString; off = offString;
                isOn = current; name = itsName;
                SetVisibleString();
            }
            public bool IsOn { get { return isOn; } }
            void SetVisibleString()
            {
                ChangeName(name + ": " + (isOn ? on : off));
            }
            public void Toggle()
            {
                isOn = !isOn;
                SetVisibleString();
            }
        }
    }
}
