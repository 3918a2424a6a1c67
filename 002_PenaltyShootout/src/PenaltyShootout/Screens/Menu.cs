/*
 * Runs the title screen as a drawable game component. A logo drops and bounces into place, then a
 * start prompt with fireworks waits for the start button, then the screen fades in from black and
 * a main menu, options menu or credits screen is shown. Update first advances the State machine
 * through ManageState, then calls CheckMenus, which reacts to whichever PauseMenu or Credits
 * component has finished and swaps in the next one. The menus, particle systems, fireworks and
 * prompt button are separate game components that this class adds to and removes from
 * Game.Components. Draw renders the logo, background, fade overlay, prompt text and level-select
 * panel according to the state. Once the main menu closes with play chosen, the state becomes
 * Finished and SelectedLevel holds the level to start.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Fireworks;
using Lutas;
using Lutas.GUI;
using Lutas.Transition;

namespace PenaltyShootout.Screens
{
    public class Menu : DrawableGameComponent
    {
        /// <summary>
        /// Stages normally run in the listed order from Begin to MenuSelect. Initialize jumps
        /// straight to FadeFromBlack when save data is already loaded and not cancelled. Update
        /// sets Finished once CheckMenus reports that the main menu closed with item -1, 0 or 2.
        /// </summary>
        public enum State
        {
            Begin,
            LogoFalling,
            PressAToStart,
            FadeFromBlack,
            MenuSelectShow,
            MenuSelect,
            Finished
        }

        /// <summary>
        /// LogoDestination is the y the logo comes to rest at. LogoLeft and LogoWidth bound the
        /// strip along which dust particles spawn when the logo lands.
        /// </summary>
        const float LogoDestination = 110f;
        const int LogoLeft = 150;
        const int LogoWidth = 816;
        const int LogoHeight = 103;
        /// <summary>
        /// Limit of the logo's rocking: pi/128 is about 0.0245 radians, so at the 0.001 step set in
        /// ManageState it takes about 25 updates to swing from centre to one side.
        /// </summary>
        const float MaxAngle = MathHelper.Pi / 128f;

        State state;

        /// <summary>
        /// A separate content manager, so Dispose can unload the menu's textures, fonts and effect
        /// without touching the game's shared content.
        /// </summary>
        ContentManager content;
        SpriteBatch spriteBatch;
        Texture2D texLogo;
        Texture2D texBackground;
        Texture2D texFade;
        Texture2D texLevelSelect;
        Texture2D texLevelThumb;
        Texture2D texLB, texRB;
        Texture2D texLite;

        Particles particleLB, particleRB;

        Effect fadeEffect;

        SpriteFont menuFont;
        SpriteFont levelSelectFont;

        Vector2 logoPos;
        Vector2 logoAcceleration;
        Vector2 logoVelocity;

        /// <summary>
        /// Screen positions of the LB and RB shoulder icons, which are drawn only when a lower or
        /// higher level can be chosen.
        /// </summary>
        Vector2 leftButtonPos = new Vector2(730f, 270f);
        Vector2 rightButtonPos = new Vector2(1100f, 270f);

        Rectangle screenRect = new Rectangle(0, 0, 1280, 720);

        Particles particles;
        Fireworks.Fireworks fireworks;

        PulseButton button;
        Color pressAColour;

        PauseMenu mainMenu;
        PauseMenu optionsMenu;
        Credits credits;

        MoveTimers moveTimers = new MoveTimers();

        /// <summary>
        /// alpha runs from 0 past 1 during FadeFromBlack. alphaColour is black with opacity 1 -
        /// alpha and tints the texFade overlay, so the screen starts black and clears.
        /// </summary>
        float alpha;
        Color alphaColour;

        /// <summary>
        /// Grows by 0.05 per elapsed millisecond in MenuSelect and wraps back by 550, so one cycle
        /// takes 550 / 0.05 = 11000 ms.
        /// </summary>
        float menuCentreOffset = 0.0f;

        /// <summary>
        /// Current logo tilt in radians and the change UpdateLogoRotation adds each call. angleDir
        /// is 0, so the logo stays still, until the logo settles or the fade runs.
        /// </summary>
        float angle = 0f;
        float angleDir = 0f;

        /// <summary>
        /// Reset to 0 when the logo settles or the fade ends, then raised in MenuSelectShow by
        /// 0.001 per elapsed millisecond and capped at 1.
        /// </summary>
        float menuScale = 0f;

        /// <summary>
        /// ChangeLevel sets this together with levelString and texLevelThumb. It must have run
        /// before Draw reaches its default branch, which draws the thumbnail.
        /// </summary>
        uint selectedLevel = 0;
        string levelString;

        public State CurrentState { get { return state; } }

        public uint SelectedLevel
        {
            get
            {
                return selectedLevel;
            }
        }

        /// <summary>
        /// The run of spaces leaves a gap for the pulsing A button created in PressAToStart at
        /// (750, 525), next to where this string is drawn from (550, 500).
        /// </summary>
        string pressAToStartString = "Press        to start.";

        /// <summary>
        /// Order matters: CheckMenus treats selected item 0 as play, 1 as options and 2 as exit.
        /// </summary>
        string[] menuStrings = new string[] { "PLAY LEVEL", "OPTIONS", "EXIT GAME" };

        /// <summary>
        /// Kept so CheckMenus can read the toggle states back when OK is chosen on the options
        /// menu.
        /// </summary>
        PauseMenu.MenuOption[] menuOptions;

        Random random = new Random();

        public Menu(Game game)
            : base(game)
        {
            DrawOrder = ZOrder.Menu;
        }

        public override void Initialize()
        {
            content = new ContentManager(Game.Content.ServiceProvider, Game.Content.RootDirectory);

            spriteBatch = new SpriteBatch(Game.GraphicsDevice);

            texLogo = content.Load<Texture2D>("PebbleDashLogo");
            texBackground = content.Load<Texture2D>("menuBackground");
            texLevelSelect = content.Load<Texture2D>("levelSelect");
            texFade = content.Load<Texture2D>("frameInternal");
            texLB = content.Load<Texture2D>("XboxController\\leftshoulder");
            texRB = content.Load<Texture2D>("XboxController\\rightshoulder");

            fadeEffect = content.Load<Effect>("fade");

            menuFont = content.Load<SpriteFont>("MenuFont");
            levelSelectFont = content.Load<SpriteFont>("Score");

            // The logo starts at rest above the top edge at y = -150 and falls with a downward
            // acceleration of 100 per second squared.
            logoVelocity = new Vector2(0.0f, 0.0f);
            logoAcceleration = new Vector2(0.0f, 100f);
            logoPos = new Vector2(150.0f, -150.0f);

            Camera camera = new Camera(Game);

            Texture2D texParticle = content.Load<Texture2D>("boulderParticle");

            // The particle systems are game components, so once added they update and draw
            // themselves, and Dispose removes them again. The LB and RB systems use the
            // shoulder-button icons as their particle textures.
            Game.Components.Add(particles = new Particles(Game, camera, texParticle, 0.5f, 1.0f, 500));
            Game.Components.Add(particleLB = new Particles(Game, camera, texLB, 0.5f, 0.5f, 500));
            Game.Components.Add(particleRB = new Particles(Game, camera, texRB, 0.5f, 0.5f, 500));

            // The prompt colour starts fully transparent, and PressAToStart raises its A by one
            // per update.
            pressAColour = Color.WhiteSmoke;
            pressAColour.A = 0;

            SoundManager.Get().PlayMenuMusic();

            // Coming back with save data already loaded skips the logo drop and the start prompt:
            // the logo is placed at rest and the screen goes straight to the fade-in.
            if (SaveData.IsLoaded && !SaveData.WasCancelled)
            {
                logoPos.Y = LogoDestination;
                state = State.FadeFromBlack;
            }
            else
            {
                state = State.Begin;
            }

            base.Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            // Removes the components this menu added. content.Unload then frees every asset loaded
            // through this manager, including thumbnails loaded by ChangeLevel.
            Game.Components.Remove(particles);
            Game.Components.Remove(particleLB);
            Game.Components.Remove(particleRB);
            Game.Components.Remove(mainMenu);
            content.Unload();
            spriteBatch.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// For level 3 this loads "LevelImages\3" and sets levelString to "LEVEL: 3". The content
        /// manager keeps earlier thumbnails loaded until it is unloaded.
        /// </summary>
        private bool ChangeLevel(uint level)
        {
            selectedLevel = level;
            levelString = level.ToString();

            string thumbString = "LevelImages\\" + levelString;
            levelString = "LEVEL: " + levelString;
            texLevelThumb = content.Load<Texture2D>(thumbString);


            return true;
        }

        /// <summary>
        /// Manages the current state
        /// </summary>
        /// <param name="gameTime"></param>
        private void ManageState(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            switch (state)
            {
                case State.Begin:
                    alpha = 0f;
                    alphaColour = new Color(0, 0, 0, 1.0f);
                    state = State.LogoFalling;
                    break;

                case State.LogoFalling:

                    // Velocity is updated first and position then uses the new velocity, both
                    // scaled by the elapsed seconds of the frame.
                    logoVelocity += logoAcceleration * elapsed;
                    logoPos += logoVelocity * elapsed;

                    // Falling 260 units from -150 to 110 at 100/s² gives an impact speed of about
                    // 228. Each bounce halves it (about 114, 57, 28…), so dust spawns only on
                    // impacts faster than 30. The logo settles after roughly nine impacts, the
                    // exact count depending on frame timing.
                    if (logoPos.Y > LogoDestination)
                    {
                        if (logoVelocity.Y > 30)
                        {
                            int y = 213;
                            // Dust spawns along the logo's width at random gaps of 0 to 15, so the
                            // count varies per landing and a zero gap puts two particles at the
                            // same x.
                            for (int x = LogoLeft; x < LogoLeft + LogoWidth; x += random.Next(16))
                            {
                                particles.AddParticle(new Vector2(x, y), new Vector2(0.0f, random.Next(20)), new Vector2(0f, 20 + random.Next(20)), gameTime, 500.0f);
                            }
                        }

                        // Reverses and halves the vertical speed, and snaps the logo back to the
                        // destination so it never sinks below it.
                        logoVelocity.Y = -0.5f * logoVelocity.Y;
                        logoPos.Y = LogoDestination;

                        // The logo counts as settled once the rebound speed is under 0.6. Rocking
                        // then starts, and the next state depends on whether save data is already
                        // loaded.
                        if (logoVelocity.Y < 0.6f && logoVelocity.Y > -0.6f)
                        {
                            logoVelocity.Y = 0.0f;

                            menuScale = 0.0f;

                            angleDir = 0.001f;

                            if (!SaveData.IsLoaded || SaveData.WasCancelled)
                            {
                                state = State.PressAToStart;
                            }
                            else
                            {
                                state = State.FadeFromBlack;
                            }
                        }
                    }

                    break;

                case State.PressAToStart:

                    // The first update in this state creates the fireworks and the A-button
                    // prompt. Later updates advance the fireworks and launch a new one with a 1 in
                    // 100 chance per update.
                    if (fireworks == null)
                    {
                        fireworks = new Fireworks.Fireworks(Game, fadeEffect);
                        fireworks.Initialize();
                        Game.Components.Add(button = new PulseButton(Game, PulseButton.Button.A, PulseButton.StandardActions, new Vector2(750, 525)));

                    }
                    else
                    {
                        fireworks.Update(gameTime);
                        
                        if (random.Next(100) == 1)
                        {
                            fireworks.AddFirework();
                        }
                        
                    }

                    UpdateLogoRotation();

                    // It takes 255 updates to bring the prompt from invisible to opaque.
                    if (pressAColour.A < 255) pressAColour.A += 1;

                    // Pressing start removes and disposes the prompt button, loads the save data
                    // and begins the fade. Clearing fireworks means a new set is built if this
                    // state is entered again.
                    if (Helpers.CheckButtonStarted())
                    {
                        if (button != null)
                        {
                            Game.Components.Remove(button);
                            button.Dispose();
                            button = null;
                        }

                        SaveData.Load();

                        state = State.FadeFromBlack;

                        fireworks = null;
                    }
                    break;

                case State.FadeFromBlack:
                    // Adding elapsed milliseconds / 3000 makes alpha pass 1 after three seconds.
                    alpha += (float)gameTime.ElapsedGameTime.TotalMilliseconds / 3000f;

                    if (alpha > 1)
                    {
                        // Until save data is loaded or the load is cancelled, the state stays here
                        // while alpha keeps rising. After that, the level panel shows the highest
                        // unlocked level and the menu appears.
                        if (SaveData.IsLoaded || SaveData.WasCancelled)
                        {
                            ChangeLevel(SaveData.data.unlockedLevel);

                            alpha = 1.0f;
                            state = State.MenuSelectShow;
                            menuScale = 0.0f;
                        }
                    }

                    alphaColour = new Color(0, 0, 0, 1 - alpha);

                    angleDir = 0.001f;

                    break;

                case State.MenuSelectShow:
                    // Switching to MenuSelect right after building the main menu means this case
                    // runs for a single update, so only one main menu is created.
                    SwitchToMainMenu();

                    state = State.MenuSelect;

                    UpdateLogoRotation();

                    menuScale += 0.001f * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                    if (menuScale >= 1.0f)
                    {
                        menuScale = 1.0f;

                        state = State.MenuSelect;
                    }

                    break;

                case State.MenuSelect:
                    UpdateLogoRotation();
                    menuCentreOffset += 0.05f * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                    if (menuCentreOffset >= 550)
                    {
                        menuCentreOffset -= 550;
                    }

                    break;
            }
        }

        private void CheckInput(GameTime gameTime)
        {
            if (credits != null)
            {
                switch (credits.CurrentState)
                {
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Moves the tilt by one step and reverses direction once it passes MaxAngle either way.
        /// The angle overshoots by up to one step before swinging back.
        /// </summary>
        private void UpdateLogoRotation()
        {
            angle += angleDir;

            if (angle > MaxAngle || angle < -MaxAngle)
            {
                angleDir = angleDir * -1.0f;
            }
        }

        public override void Update(GameTime gameTime)
        {
            // ManageState runs before CheckMenus, so a menu built this update is checked in the
            // same update. A true result from CheckMenus ends the screen.
            ManageState(gameTime);

            CheckInput(gameTime);

            if (CheckMenus())
            {
                state = State.Finished;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Clearing all three menu slots before building another keeps at most one of main, options
        /// or credits alive at a time.
        /// </summary>
        void RemoveAllMenus()
        {
            Game.Components.Remove(optionsMenu);
            optionsMenu = null;

            Game.Components.Remove(mainMenu);
            mainMenu = null;

            Game.Components.Remove(credits);
            credits = null;
        }

        void SwitchToMainMenu()
        {
            RemoveAllMenus();

            Game.Components.Add(mainMenu = new PauseMenu(Game, spriteBatch, null, menuFont, PauseMenu.DefaultMenuFromStrings(menuStrings), new Vector2(440, 120), Game1.Input[Game1.PrimaryController], 120, -1, true, new Vector2(800, 620)));

            Helpers.SetPresenceMode(GamerPresenceMode.AtMenu);
        }

        void SwitchToOptionsMenu()
        {
            RemoveAllMenus();

            menuOptions = new PauseMenu.MenuOption[4];
            menuOptions[0] = new PauseMenu.ToggleMenuOption("MUSIC", "ON", "OFF", SaveData.data.musicOn);
            menuOptions[1] = new PauseMenu.ToggleMenuOption("SOUND", "ON", "OFF", SaveData.data.soundOn);

            menuOptions[2] = new PauseMenu.MenuOption("CREDITS");
            menuOptions[3] = new PauseMenu.MenuOption("OK");

            Game.Components.Add(optionsMenu = new PauseMenu(Game, spriteBatch, null, menuFont, menuOptions, new Vector2(440, 120), Game1.Input[Game1.PrimaryController], 80, 4, true, new Vector2(800, 620)));

            Helpers.SetPresenceMode(GamerPresenceMode.ConfiguringSettings);
        }

        void SwitchToCredits()
        {
            Game.Components.Add(new FadeInOut(Game, true));

            RemoveAllMenus();

            Game.Components.Add(credits = new Credits(Game));

            Helpers.SetPresenceMode(GamerPresenceMode.WatchingCredits);
        }

        /// <summary>
        /// Returns true only when the main menu finishes with item -1, 0 or 2, the last also
        /// exiting the game. Every other outcome swaps to another menu and returns false.
        /// </summary>
        bool CheckMenus()
        {
            if (mainMenu != null)
            {
                if (mainMenu.CurrentState == PauseMenu.State.Finished)
                {
                    switch (mainMenu.SelectedItem)
                    {
                        case -1:
                        case 0:
                            return true;

                        case 1:
                            SwitchToOptionsMenu();

                            break;

                        case 2:
                            Game.Exit();
                            return true;

                    }
                }
            }

            if (optionsMenu != null)
            {
                if (optionsMenu.CurrentState == PauseMenu.State.Finished)
                {
                    switch (optionsMenu.SelectedItem)
                    {
                        case 0:
                        case 1:
                            break;

                        case 2:
                            SwitchToCredits();
                            break;

                        case 3:
                            // OK copies both toggles into SaveData and starts or stops the music
                            // to match the music setting. It saves only when music or sound
                            // actually changed.
                            bool oldMusicOn = SaveData.data.musicOn;
                            bool oldSoundOn = SaveData.data.soundOn;
                            SaveData.data.musicOn = (menuOptions[0] as PauseMenu.ToggleMenuOption).IsOn;
                            SaveData.data.soundOn = (menuOptions[1] as PauseMenu.ToggleMenuOption).IsOn;

                            if (oldMusicOn != SaveData.data.musicOn)
                            {
                                if (!SaveData.data.musicOn && SoundManager.instance.IsMusicPlaying())
                                {
                                    SoundManager.instance.StopMusic();
                                }

                                if (SaveData.data.musicOn && !SoundManager.instance.IsMusicPlaying())
                                {
                                    SoundManager.instance.PlayMenuMusic();
                                }

                                SaveData.Save();
                            }
                            else if (oldSoundOn != SaveData.data.soundOn)
                            {
                                SaveData.Save();
                            }

                            SwitchToMainMenu();

                            break;

                        case 4:
                            SwitchToMainMenu();
                            break;

                    }
                }
            }

            // When the credits finish, the options menu is rebuilt with the current saved
            // settings.
            if (credits != null)
            {
                if (credits.CurrentState == Credits.State.Finished)
                {
                    SwitchToOptionsMenu();
                }
            }

            return false;
        }

        public override void Draw(GameTime gameTime)
        {
            // Deferred sorting draws in call order, so later draws cover earlier ones.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            // The origin (270, 57) and the matching +270/+57 offset make the logo rotate about
            // that point while its top-left stays at logoPos when upright. The scale grows with
            // the tilt, up to about 1.025 at MaxAngle.
            spriteBatch.Draw(texLogo, new Vector2(logoPos.X + 270f, logoPos.Y + 57f + angle), null, Color.White, angle, new Vector2(270f, 57f), 1.0f + Math.Abs(angle), SpriteEffects.None, 1.0f);

            switch (state)
            {
                case State.FadeFromBlack:
                    {
                        spriteBatch.Draw(texBackground, Vector2.Zero, Color.White);

                        // Draws a 1280x720 region of texFade tinted by alphaColour over the
                        // background. The logo is drawn again afterwards so it shows above the
                        // overlay.
                        spriteBatch.Draw(texFade, Vector2.Zero, new Rectangle(0, 0, 1280, 720), alphaColour);
                        spriteBatch.Draw(texLogo, new Vector2(logoPos.X + 270f, logoPos.Y + 57f + angle), null, Color.White, angle, new Vector2(270f, 57f), 1.0f + Math.Abs(angle), SpriteEffects.None, 1.0f);
                    }
                    break;

                case State.PressAToStart:
                    spriteBatch.DrawString(levelSelectFont, pressAToStartString, new Vector2(550, 500), pressAColour);
                    break;

                case State.Begin:
                    break;

                case State.LogoFalling:
                    break;

                default:
                    {
                        spriteBatch.Draw(texBackground, Vector2.Zero, Color.White);

                        spriteBatch.Draw(texLogo, new Vector2(logoPos.X + 270f, logoPos.Y + 57f + angle), null, Color.White, angle, new Vector2(270f, 57f), 1.0f + Math.Abs(angle), SpriteEffects.None, 1.0f);
                        // LB shows when selectedLevel is above 1, and RB when it is below the
                        // highest unlocked level; for example, level 2 with 4 unlocked shows both.
                        if (selectedLevel > 1)
                        {
                            spriteBatch.Draw(texLB, leftButtonPos, Color.White);
                        }

                        if (selectedLevel < SaveData.data.unlockedLevel)
                        {
                            spriteBatch.Draw(texRB, rightButtonPos, Color.White);
                        }

                        spriteBatch.Draw(texLevelThumb, new Vector2(715.0f, 340.0f), Color.White);
                        spriteBatch.Draw(texLevelSelect, new Vector2(690.0f, 320.0f), Color.White);
                        TextDrawer.DrawText(spriteBatch, levelSelectFont, levelString, new Rectangle(690, 260, 540, 40), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Color.WhiteSmoke);
                        
                    }
                    break;
            
            }

            spriteBatch.End();
            
            base.Draw(gameTime);
        }
    }
}
