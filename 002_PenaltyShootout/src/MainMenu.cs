/*
 * A menu screen that runs a small state machine: a title stage with Play, Exit and, in trial mode,
 * Buy prompts, then a player-selection stage, and finally a hand-off to the "SelectPlayers" screen
 * with a new Tournament.Match. Update advances the state from controller input read through
 * Game1.ControllerStates, and Draw renders whatever matches the current state. On-screen button
 * hints are PulseButton components that are added to and removed from Game.Components as the stage
 * changes. LoadContent must run before Update reaches PlayGame, because it creates both avatars
 * and the content manager that the match receives. The static fields lastPicked and
 * aP2ButtonReleased are shared by every MainMenu instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JigLibX.Geometry;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Lutas;
using Lutas.GUI;

namespace PenaltyShootout
{
    /// <summary>
    /// Registers itself with the base Screen under the name "MainMenu"; Ready reports true once
    /// OnResume has completed.
    /// </summary>
    public class MainMenu : Screen
    {
        /// <summary>
        /// Label and rectangle of a drawn menu button; because it is a struct, buttons[i].rect =
        /// ... updates the array element in place.
        /// </summary>
        struct Button
        {
            public Rectangle rect;
            public string name;
        }

        Game Game;
        /// <summary>
        /// Stored on each Update so Draw, whose signature has no GameTime, can advance the blink
        /// timer.
        /// </summary>
        GameTime gameTime;

        /// <summary>
        /// Created in LoadContent and later handed to Tournament.Match.
        /// </summary>
        ContentManager content;

        Texture2D texButton;
        Texture2D texOverlay;

        SpriteFont font;

        /// <summary>
        /// Layout of the five-entry list: entry i sits at y = 100 + 110 * i and is 100 high, so
        /// entries are 10 pixels apart (entry 4 at y = 540).
        /// </summary>
        const int ButtonsLeft = 150;
        const int ButtonsTop = 100;
        const int ButtonsSpacing = 110;

        /// <summary>
        /// Update moves through these in order; PlayGame lasts a single Update, and Finished has no
        /// case in Update or Draw, so the screen goes inert.
        /// </summary>
        public enum State
        {
            Begin,
            PlayGame,
            SelectPlayers,
            Finished,
        }

        State state;
        
        /// <summary>
        /// Filled by OnResume with five labels and stacked rectangles.
        /// </summary>
        Button[] buttons = new Button[5];

        Button buttonPlay;
        /// <summary>
        /// Prompt components: pulseButton is the A hint on the title, the left/right ones sit above
        /// the player slots, buyButton is X and exitButton is B.
        /// </summary>
        PulseButton pulseButton;
        PulseButton pulseButtonLeft;
        PulseButton pulseButtonRight;
        Button buttonBuy;
        Button buttonExit;
        PulseButton buyButton;
        PulseButton exitButton;

        bool isReady;
        int curSelected;

        public State CurrentState { get { return state; } }
        /// <summary>
        /// Names drawn under each avatar and passed into the Match when play starts.
        /// </summary>
        public Avatar AvatarP1;
        public Avatar AvatarP2;
        public string p1Name;
        public string p2Name;

        Camera cam;
        Ball ball;

        /// <summary>
        /// Pool for the second player's generated name when the avatar body type is male;
        /// FemaleNames is used otherwise.
        /// </summary>
        static string[] MaleNames = new string[] {"Phil", "Craig", "Ben", "Ed", "Dave", "Steve", "Graham", "Tim", "Chris", "Bob",
            "Ian", "Charles", "Andrew", "Oliver", "Harry", "George", "John", "Tom", "Will", "Tony", "Gordon", "Nick", "Adam", "Fred" };

        static string[] FemaleNames = new string[] {"Fiona", "Stephanie", "Gillian", "Valerie", "Shona", "Anne", "Emma", "Beth", "Ruth",
            "Irene", "Helen", "Susan", "Samantha", "Laura", "Lucy", "Carol", "Natalie", "Nola"};

        /// <summary>
        /// Holds an index, not a name, and is compared whichever list GetRandomName draws from.
        /// </summary>
        static int lastPicked = -1;

        /// <summary>
        /// Edge detection for the primary controller's A and X in SelectPlayers; cleared when
        /// leaving Begin so the press that started the menu cannot also start the match.
        /// </summary>
        bool aButtonReleased = false;
        /// <summary>
        /// Makes the Y sign-in guide open once per press; re-armed only when every pad has Y
        /// released.
        /// </summary>
        static bool aP2ButtonReleased = true;

        /// <summary>
        /// True when the name came from a gamertag; drives the "Sign In" hints and decides when an
        /// avatar is reloaded.
        /// </summary>
        bool p1SignedIn = false;
        bool p2SignedIn = false;

        /// <summary>
        /// Trial-mode multiplayer prompt; while it is in Game.Components, A and Start cannot start
        /// the match.
        /// </summary>
        GameMessageBox msgbox;

        /// <summary>
        /// Blink state for the "P2 - Press START!" hint: show flips each time displayTimer falls
        /// below zero, then the timer restarts at 0.5 s, giving a one-second on/off cycle.
        /// </summary>
        bool show = false;
        double displayTimer = 0;

        /// <summary>
        /// Only stores references; textures and avatars come in LoadContent and buttons in
        /// OnResume.
        /// </summary>
        public MainMenu(Game game, Camera camera, Ball ball, SpriteFont mainFont)
            : base("MainMenu")
        {
            this.Game = game;
            this.cam = camera;
            this.ball = ball;
            this.font = mainFont;
        }

        /// <summary>
        /// Draws a uniform index; if it equals lastPicked it steps down one, or up to 1 when it was
        /// 0, so the same index is never returned twice in a row. Example: lastPicked 3, draw 3
        /// gives 2; lastPicked 0, draw 0 gives 1.
        /// </summary>
        private static string GetRandomName(AvatarBodyType type)
        {
            Random rnd = new Random();
            if (type == AvatarBodyType.Male)
            {
                int random = rnd.Next(0, MaleNames.Length);

                if (random == lastPicked)
                {
                    if (random > 0)
                        random -= 1;
                    else
                        random = 1;
                }

                lastPicked = random;
                return MaleNames[random];
            }
            else
            {
                int random = rnd.Next(0, FemaleNames.Length);

                if (random == lastPicked)
                {
                    if (random > 0)
                        random -= 1;
                    else
                        random = 1;
                }

                lastPicked = random;
                return FemaleNames[random];
            }
        }

        /// <summary>
        /// B and Back are handled by this screen's Update instead (exit on the title, drop the
        /// second player during selection).
        /// </summary>
        public override bool AcceptDefaultBackButton
        {
            get { return false; }
        }

        /// <summary>
        /// Runs each time the screen resumes: rebuilds button data, re-adds the title prompts and
        /// resets the state to Begin.
        /// </summary>
        public override void OnResume()
        {
            buttons[0] = new Button() { name = "Exhibition" };
            buttons[1] = new Button() { name = "Training" };
            buttons[2] = new Button() { name = "Tournament" };
            buttons[3] = new Button() { name = "Options" };
            buttons[4] = new Button() { name = "Quit" };

            for (int i = 0; i < buttons.Length; i++)
            {
                // Example: Tournament (i = 2) gets (150, 320, 300, 100).
                buttons[i].rect = new Rectangle(ButtonsLeft, ButtonsTop + ButtonsSpacing * i, 300, 100);
            }

            state = State.Begin;

            // Centred on x = 640: 640 - 150 = 490 with width 300.
            buttonPlay = new Button() { name = "Play Game", rect = new Rectangle(640 - 150, 250, 300, 100) };
            Game.Components.Add(pulseButton = new PulseButton(Game, PulseButton.Button.A,
                PulseButton.StandardActions, new Vector2(640, 400)));

            buttonExit = new Button() { name = "Exit Game", rect = new Rectangle(850, 400, 300, 100) };
            Game.Components.Add(exitButton = new PulseButton(Game, PulseButton.Button.B,
                PulseButton.StandardActions, new Vector2(1000, 550)));

            
            // The Buy button and its X prompt exist only while the game runs as a trial.
            if (Guide.IsTrialMode)
            {

                buttonBuy = new Button() { name = "Buy Game", rect = new Rectangle(130, 400, 300, 100) };
                this.Game.Components.Add(buyButton = new PulseButton(Game, PulseButton.Button.X,
                    PulseButton.StandardActions, new Vector2(280, 550)));
            }

            // isReady is set only after the base resume has run.
            base.OnResume();
            isReady = true;
        }

        public override void LoadContent(ContentManager contentManager)
        {
            // Built from the game's service provider and root directory; it loads the button
            // texture and is later passed to the Match.
            content = new ContentManager(Game.Content.ServiceProvider, Game.Content.RootDirectory);
            texButton = content.Load<Texture2D>(@"Menu\button");
            // Both avatars start with id -1 (no controller); PlayGame and SelectPlayers bind
            // controllers through ReloadAvatar.
            this.Game.Components.Add(AvatarP1 = new Avatar(Game, cam, -1, ball, true));
            this.Game.Components.Add(AvatarP2 = new Avatar(Game, cam, -1, ball, false));
            base.LoadContent(contentManager);
        }

        /// <summary>
        /// Returns the lowest-numbered connected pad, other than the primary one, with A or Start
        /// held, or -1. Example: primary 0, pads 1 and 3 pressing, result 1.
        /// </summary>
        private int CheckPlayer2Start()
        {
            for (int i = 0; i < InputManager.NumControllers; i++)
            {
                if (Game1.PrimaryController != i && Game1.ControllerStates[i].IsConnected)
                {
                    if (Game1.ControllerStates[i].Buttons.A == ButtonState.Pressed ||
                        Game1.ControllerStates[i].Buttons.Start == ButtonState.Pressed)
                        return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Called every SelectPlayers frame for each avatar; updates its name and sign-in flag
        /// through the ref parameters, toggles the Y sign-in prompt, and lets the second player
        /// drop out or open sign-in.
        /// </summary>
        private void CheckSignedInStatus(Avatar avatar, ref string name, ref bool isSignedIn)
        {
            // -1 means no controller; returning here also avoids indexing ControllerStates with
            // -1.
            if (avatar.PlayerID == -1)
            {
                isSignedIn = false;
                return;
            }

            PlayerIndex index = (PlayerIndex)avatar.PlayerID;
            SignedInGamer gamer = SignedInGamer.SignedInGamers[index];

            if (SignedInGamer.SignedInGamers.Count > 0 && gamer != null)
            {
                // Acts only on the transition to signed in, so the gamertag is copied and the
                // avatar reloaded once rather than every frame.
                if (!isSignedIn)
                {
                    name = gamer.Gamertag;
                    avatar.ReloadAvatar(avatar.PlayerID);
                    isSignedIn = true;

                    if (avatar == AvatarP1)
                    {
                        if (Game.Components.Contains(pulseButtonLeft))
                            Game.Components.Remove(pulseButtonLeft);
                    }
                    else
                    {
                        if (Game.Components.Contains(pulseButtonRight))
                            Game.Components.Remove(pulseButtonRight);
                    }
                }
            }
            else
            {
                // On sign-out the name reverts to "Player" and the avatar reloads once; the Y
                // prompt below is re-added whenever missing.
                if (isSignedIn)
                {
                    name = "Player";
                    isSignedIn = false;
                    avatar.ReloadAvatar(avatar.PlayerID);
                }

                if (avatar == AvatarP1)
                {
                    if (!Game.Components.Contains(pulseButtonLeft))
                        Game.Components.Add(pulseButtonLeft = new PulseButton(Game, PulseButton.Button.Y,
                            PulseButton.StandardActions, new Vector2(300, 215)));
                }
                else if (avatar == AvatarP2)
                {
                    if (!Game.Components.Contains(pulseButtonRight))
                        Game.Components.Add(pulseButtonRight = new PulseButton(Game, PulseButton.Button.Y,
                        PulseButton.StandardActions, new Vector2(980, 215)));
                }
            }

            // Any name that fails the font's Contains check, gamertag or generated, is replaced
            // with "Player".
            if (!font.Contains(name))
                name = "Player";

            // Clears the buy prompt once the game is no longer a trial, e.g. after buying from the
            // guide.
            if (!Guide.IsTrialMode)
            {
                if (this.Game.Components.Contains(buyButton))
                    this.Game.Components.Remove(buyButton);
            }

            // B or Back from the second player's pad turns that slot back into a generated
            // opponent with a fresh name; the early return skips the Y check for this frame.
            if (aP2ButtonReleased)
            {
                if (avatar == AvatarP2)
                {
                    if (Game1.ControllerStates[avatar.PlayerID].Buttons.B == ButtonState.Pressed ||
                        Game1.ControllerStates[avatar.PlayerID].Buttons.Back == ButtonState.Pressed)
                    {
                        AvatarBodyType type = avatar.ReloadAvatar(-1);
                        name = GetRandomName(type);
                        isSignedIn = false;

                        SoundManager.instance.PlaySound("menuselect");
                        return;
                    }
                }

                // Y on a pad with no signed-in gamer opens the sign-in guide for one pane and
                // disarms the flag until Y is released everywhere.
                if (Game1.ControllerStates[avatar.PlayerID].Buttons.Y == ButtonState.Pressed && SignedInGamer.SignedInGamers[index] == null)
                {
                    Guide.ShowSignIn(1, false);
                    aP2ButtonReleased = false;
                }
                else
                {
                    aP2ButtonReleased = true;
                }
            }
            else if (Game1.ControllerStates.All(pad => pad.Buttons.Y == ButtonState.Released))
            {
                aP2ButtonReleased = true;
            }
        }

        /// <summary>
        /// Dispatches on state; gameTime is kept for Draw.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            this.gameTime = gameTime;
            switch (state)
            {
                case State.Begin:

                    {
                        if (!Guide.IsTrialMode)
                        {
                            if (this.Game.Components.Contains(buyButton))
                                this.Game.Components.Remove(buyButton);
                        }
                        int controller;

                        if (Helpers.CheckButtonStarted())
                        {
                            SoundManager.instance.PlaySound("menuselect");

                            // Removing a component that is not in the collection, such as
                            // buyButton outside trial mode, leaves the collection unchanged.
                            this.Game.Components.Remove(pulseButton);
                            this.Game.Components.Remove(buyButton);
                            this.Game.Components.Remove(exitButton);

                            pulseButton = null;

                            // Disarmed so the same press cannot count as the start press in
                            // SelectPlayers.
                            aButtonReleased = false;
                            state = State.PlayGame;
                            cam.MoveCamera(new Vector3(-5, 1, 0), 48.7f, -0.16f);
                        }
                        else 
                        {
                            // On the title, any connected pad can quit with B/Back or open the buy
                            // menu for itself with X.
                            for (controller = 0; controller < InputManager.NumControllers; controller++)
                            {
                                if (Game1.ControllerStates[controller].IsConnected)
                                {
                                    if (Game1.ControllerStates[controller].Buttons.B == ButtonState.Pressed ||
                                        Game1.ControllerStates[controller].Buttons.Back == ButtonState.Pressed)
                                    {
                                        Game.Exit();
                                    }

                                    if (Game1.ControllerStates[controller].Buttons.X == ButtonState.Pressed)
                                    {
                                        Helpers.ShowBuyMenu(Game, (PlayerIndex)controller);
                                    }
                                }
                            }                            
                        }

                        break;
                    }
                // One-frame setup: binds the first avatar to the primary controller, places the
                // two avatars at z = -1 and z = 1 turned 0.01 rad either side of a quarter turn,
                // and sets the first player's name from the gamertag or "Player".
                case State.PlayGame:

                    {
                        AvatarP1.ReloadAvatar(Game1.PrimaryController);

                        AvatarP1.MoveAvatar(new Vector3(0, 0.1f, -1), Matrix.CreateRotationY(MathHelper.PiOver2 + 0.01f));
                        AvatarP2.MoveAvatar(new Vector3(0, 0.1f, 1), Matrix.CreateRotationY(MathHelper.PiOver2 - 0.01f));

                        SignedInGamer gamer = SignedInGamer.SignedInGamers[(PlayerIndex)Game1.PrimaryController];

                        if (SignedInGamer.SignedInGamers.Count > 0 && gamer != null)
                        {
                            p1Name = gamer.Gamertag;
                            if (!font.Contains(p1Name))
                                p1Name = "Player";
                        }
                        else
                        {
                            p1Name = "Player";
                        }

                        // The second slot starts as a generated avatar whose body type picks the
                        // name list.
                        AvatarBodyType type = AvatarP2.ReloadAvatar(-1);
                        p2Name = GetRandomName(type);
                        // Clearing the flags makes CheckSignedInStatus treat an already signed-in
                        // gamer as a new sign-in on the first selection frame.
                        p1SignedIn = false;
                        p2SignedIn = false;

                        Helpers.SetPresenceMode(GamerPresenceMode.PlayingBallGame);

                        state = State.SelectPlayers;

                        break;
                    }
                case State.SelectPlayers:
                    {
                        int controllerId = CheckPlayer2Start();
                        
                        if (controllerId != -1)
                        {
                            // In trial mode a joining pad only gets the purchase prompt, added
                            // once while it is open.
                            if (Guide.IsTrialMode)
                            {
                                if (!this.Game.Components.Contains(msgbox))
                                {
                                    this.Game.Components.Add(msgbox = new GameMessageBox(Game, GameMessageBox.MessageBoxTitle.Multiplayer, Game1.Input[controllerId],
                                        "Multiplayer only available in full game. Purchase now for 80 Microsoft points?", true, true));                                    
                                }
                            }
                            else
                            {
                                if (Game.Components.Contains(pulseButtonRight))
                                {
                                    Game.Components.Remove(pulseButtonRight);
                                    pulseButton = null;
                                }

                                // Reloads only when a different pad joins, so holding A or Start
                                // does not reload each frame.
                                if (AvatarP2.PlayerID != controllerId)
                                {
                                    SoundManager.instance.PlaySound("menuselect");
                                    AvatarP2.ReloadAvatar(controllerId);
                                }
                            }
                        }

                        // While the second slot has no controller, the primary X rerolls its
                        // avatar and name once per press.
                        if (AvatarP2.PlayerID == -1)
                        {
                            if (Game1.ControllerStates[Game1.PrimaryController].Buttons.X == ButtonState.Pressed)
                            {
                                if (aButtonReleased)
                                {
                                    SoundManager.instance.PlaySound("menuselect");
                                    AvatarBodyType type = AvatarP2.ReloadAvatar(-1);
                                    p2Name = GetRandomName(type);
                                    aButtonReleased = false;
                                }
                            }
                        }
                        
                        
                        // Both A and X must be up before either counts again.
                        if (Game1.ControllerStates[Game1.PrimaryController].Buttons.A == ButtonState.Released &&
                            Game1.ControllerStates[Game1.PrimaryController].Buttons.X == ButtonState.Released)
                        {
                            aButtonReleased = true;
                        }

                        // Shows the X reroll hint above the second slot only while it has no
                        // controller.
                        if (AvatarP2.PlayerID == -1)
                        {
                            if (!Game.Components.Contains(pulseButtonRight))
                                Game.Components.Add(pulseButtonRight = new PulseButton(Game, PulseButton.Button.X,
                                    PulseButton.StandardActions, new Vector2(980, 215)));
                        }

                        // P1 is checked first; since aP2ButtonReleased is shared, a Y press
                        // handled for one player keeps the other's call from opening the guide
                        // again in the same frame.
                        CheckSignedInStatus(AvatarP1, ref p1Name, ref p1SignedIn);
                        CheckSignedInStatus(AvatarP2, ref p2Name, ref p2SignedIn);

                        // An open message box keeps the start press disarmed.
                        if (Game.Components.Contains(msgbox))
                            aButtonReleased = false;

                        if (aButtonReleased)
                        {
                            // Removes the prompts, stores the match under "Match" and switches
                            // screens; state Finished stops further processing here.
                            if (Game1.ControllerStates[Game1.PrimaryController].Buttons.Start == ButtonState.Pressed ||
                                Game1.ControllerStates[Game1.PrimaryController].Buttons.A == ButtonState.Pressed)
                            {
                                Game.Components.Remove(pulseButtonLeft);
                                Game.Components.Remove(pulseButtonRight);
                                Game.Components.Remove(pulseButton);

                                SoundManager.instance.PlaySound("menuselect");
                                state = State.Finished;
                                Manager.AddData("Match", new Tournament.Match(content, p1Name, p2Name));
                                Manager.MoveTo("SelectPlayers");
                            }
                        }
                    }
                    break;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Title stage draws three half-transparent buttons with dark grey text; selection stage
        /// draws both avatars with the camera view, name bars and hints; PlayGame and Finished draw
        /// nothing here.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            switch (state)
            {
                case State.Begin:
                    {
                        spriteBatch.Draw(texButton, buttonPlay.rect, new Color(255, 255, 255, 127));
                        TextDrawer.DrawText(spriteBatch, font, buttonPlay.name, buttonPlay.rect, TextHorizontalAlignment.Center, TextVerticalAlignment.Center, new Color(47, 47, 47));

                        spriteBatch.Draw(texButton, buttonExit.rect, new Color(255, 255, 255, 127));
                        TextDrawer.DrawText(spriteBatch, font, buttonExit.name, buttonExit.rect, TextHorizontalAlignment.Center, TextVerticalAlignment.Center, new Color(47, 47, 47));

                        if (Guide.IsTrialMode)
                        {
                            spriteBatch.Draw(texButton, buttonBuy.rect, new Color(255, 255, 255, 127));
                            TextDrawer.DrawText(spriteBatch, font, buttonBuy.name, buttonBuy.rect, TextHorizontalAlignment.Center, TextVerticalAlignment.Center, new Color(47, 47, 47));
                        }
                        break;
                    }
                case State.SelectPlayers:
                    {
                        AvatarP1.DrawAvatar(cam.View);
                        AvatarP2.DrawAvatar(cam.View);

                        // P1's name is right-aligned toward the centre and P2's left-aligned, with
                        // "vs" between them at x 600-680.
                        spriteBatch.Draw(texButton, new Rectangle(-20, 465, 600, 70), new Color(255, 255, 255, 150));
                        TextDrawer.DrawText(spriteBatch, font, p1Name, new Rectangle(0, 475, 560, 50), 
                            TextHorizontalAlignment.Right, TextVerticalAlignment.Center, Color.Navy);

                        TextDrawer.DrawText(spriteBatch, font, "vs", new Rectangle(600, 475, 80, 50),
                            TextHorizontalAlignment.Center, TextVerticalAlignment.Center, Color.Navy);

                        spriteBatch.Draw(texButton, new Rectangle(700, 465, 600, 70), new Color(255, 255, 255, 150));
                        TextDrawer.DrawText(spriteBatch, font, p2Name, new Rectangle(720, 475, 560, 50), 
                            TextHorizontalAlignment.Left, TextVerticalAlignment.Center, Color.Navy);

                        if (AvatarP2.PlayerID == -1)
                        {
                            TextDrawer.DrawScaledText(spriteBatch, font, "{ New Avatar }", new Rectangle(820, 250, 560, 50),
                            TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.MintCream, 0.6f, true);

                            // Uses the elapsed time of the most recent Update stored in gameTime.
                            displayTimer -= gameTime.ElapsedGameTime.TotalSeconds;

                            if (displayTimer < 0)
                            {
                                show = !show;

                                displayTimer = 0.5;
                            }


                            if (show)
                            {
                                TextDrawer.DrawScaledText(spriteBatch, font, "{ P2 - Press START! }", new Rectangle(575, 375, 600, 70),
                                    TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.MintCream, 0.6f, true);
                            }
                        }

                        TextDrawer.DrawScaledText(spriteBatch, font, "---- Press P1 START to begin match ----", new Rectangle(0, 525, 1280, 50),
                            TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Color.Black, 0.6f, true);

                        // The hint appears when a controller is bound but no gamer is signed in on
                        // it.
                        if (!p1SignedIn && AvatarP1.PlayerID != -1)
                        {
                            TextDrawer.DrawScaledText(spriteBatch, font, "{ Sign In }", new Rectangle(200, 250, 560, 50),
                            TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.MintCream, 0.6f, true);
                        }

                        if (!p2SignedIn && AvatarP2.PlayerID != -1)
                        {
                            TextDrawer.DrawScaledText(spriteBatch, font, "{ Sign In }", new Rectangle(860, 250, 560, 50),
                            TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.MintCream, 0.6f, true);
                        }

                        break;
                    }
            }

            base.Draw(spriteBatch);
        }


        /// <summary>
        /// True once OnResume has finished.
        /// </summary>
        public bool Ready
        {
            get { return isReady; }
        }
    }
}
