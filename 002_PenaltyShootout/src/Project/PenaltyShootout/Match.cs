/*
 * Runs one penalty shootout between two avatars as an XNA drawable component, driven by a state
 * machine that advances in Update. NextShot switches the shooter and the keeper by kick index,
 * checks whether the result is settled, and starts the whistle and any fade before each kick.
 * UpdatePlayers turns gamepad input or randomised AI targets into kicks and dives. A collision
 * callback on the goal skin records goals, and a timeout in the Shot state records misses.
 * CheckWon compares each side's score with the other side's best reachable total, and
 * DrawScoreboard lays out a 256x256 scoreboard for a caller to draw.
 */
#region Using Statements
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
using Microsoft.Xna.Framework.Storage;
using Lutas.GUI;
using JigLibX.Math;
using JigLibX.Geometry;
using JigLibX.Physics;
using Lutas;
using JigLibX.Collision;
using Lutas.Transition;
using Tournament;
using PenaltyShootout.Menu;
#endregion

namespace PenaltyShootout
{
    /// <summary>
    /// Owns the shooting meter, the two flag components and the goal-skin subscription, and
    /// releases them in Dispose and UnloadContent.
    /// </summary>
    public class Match : DrawableGameComponent
    {
        /// <summary>
        /// Size of the scoreboard layout. renderTarget and the name rectangles in LoadContent and
        /// DrawScoreboard all use it.
        /// </summary>
        const int ScoreBoardWidth = 256;
        const int ScoreBoardHeight = 256;

        ContentManager content;
        SpriteBatch spriteBatch;

        Texture2D texGoal;
        Texture2D texMiss;
        Texture2D texScoreboardBackground;
        Texture2D texAnon;

        Model textGoal;
        SpriteFont scoreboardFont;

        AnimatedFlag flagTeam1;
        AnimatedFlag flagTeam2;

        RenderTarget2D renderTarget;

        PulseButton button;

        /// <summary>
        /// Kick meter for a human shooter. A human kick fires only once its Finished is true, and
        /// DeduceShotPowerVisibility binds it to the current shooter's input.
        /// </summary>
        Shooting shotPower;

        bool hideAll;
        /// <summary>
        /// Setting this to false recomputes the meter's visibility from the current shooter, so the
        /// meter does not appear for an AI kicker. Draw also skips the flags while this is true.
        /// </summary>
        public bool HideAll
        {
            get { return hideAll; }
            set 
            {
                hideAll = value;
                if (hideAll) shotPower.Visible = false;
                else DeduceShotPowerVisibility();
            }
        }

        /// <summary>
        /// Index into players: -1 until CheckWon decides the match, then 0 for the home side or 1
        /// for the away side.
        /// </summary>
        public int Winner { get { return winner; } }

        int winner = -1;

        /// <summary>
        /// Set at the end of Initialize, after the first NextShot.
        /// </summary>
        bool isReady;
        public bool Ready { get { return isReady; } }


        /// <summary>
        /// Random delay of 0 to 0.5 s after the whistle before an AI shooter kicks. NextShot resets
        /// it.
        /// </summary>
        double aiShotWaitTime;

        /// <summary>
        /// Normal flow is Idle, Shooting (kick issued), Shot (ball moving), then Goal or Miss.
        /// NextShot then moves to WaitForNextShot, MatchWon or WaitForPurchase. MatchWon leads to
        /// WaitForButtonPress and then Finished.
        /// </summary>
        State state;
        enum State
        {
            Idle,
            Shooting,
            Shot,
            Goal,
            Miss,
            WaitForNextShot,
            MatchWon,
            WaitForPurchase,
            WaitForButtonPress,
            Finished
        }

        /// <summary>
        /// Seconds after the whistle during which the ball body stays disabled and no kick is
        /// taken. It starts at 2 and NextShot restores it.
        /// </summary>
        double whistleTime = 2.0;
        /// <summary>
        /// Window that starts once the ball moves. The shot counts as a miss if no goal contact
        /// arrives before it runs out.
        /// </summary>
        double ballInPlayTime;
        /// <summary>
        /// Pause before the next kick: 5 s after a goal, 1.5 s after a miss.
        /// </summary>
        double nextShotTime;

        /// <summary>
        /// Stays null until the second kick. WaitForNextShot resets the pitch at once when it is
        /// null, and otherwise only once the screen is black.
        /// </summary>
        FadeInOut fade;

        Ball ball;
        /// <summary>
        /// NextShot clears it. A human keeper's stick and buttons are read only while it is false.
        /// </summary>
        bool hasDived;
        /// <summary>
        /// Kicks per side, starting at 5. CheckWon adds one each time both sides finish a round
        /// level, which gives sudden death.
        /// </summary>
        int maxNumShots;

        Camera cam;
        /// <summary>
        /// This is a struct, so every change is made through players[i]. Copying an element into a
        /// local and editing the copy would leave the array unchanged.
        /// </summary>
        struct Player
        {
            public Avatar avatar;
            public string name;
            public int score;
            public string scoreString;
            /// <summary>
            /// One entry per kick taken, true for a goal. Its Count is how CheckWon knows how many
            /// kicks remain.
            /// </summary>
            public List<bool> lstShots;
            public Texture2D texPic;
        }
        /// <summary>
        /// Index 0 is the home team and index 1 is the away team, matching match.Home and
        /// match.Away.
        /// </summary>
        Player[] players = new Player[2];

        /// <summary>
        /// Zero-based kick index across both sides. An even value means players[0] shoots. It
        /// starts at -1 so the first NextShot makes it 0.
        /// </summary>
        int currentShot;
        int shooting;
        int goalkeeper;

        Billboard billboard;
        CollisionSkin goalColl;

        /// <summary>
        /// Null for an avatar whose PlayerID is -1, which is AI controlled.
        /// DeduceShotPowerVisibility hides the meter when the shooter's input is null.
        /// </summary>
        SimpleInput player1Input;
        SimpleInput player2Input;
        /// <summary>
        /// Passed to the upgrade message box, so any controller can answer it.
        /// </summary>
        SimpleInput allControllersInput;

        Tournament.Match match;

        List<bool> lstScore2 = new List<bool>();

        /// <summary>
        /// Random delay of 0 to 3 s before the AI keeper dives. It is set to 5000 after the dive so
        /// the keeper cannot dive again before NextShot resets it.
        /// </summary>
        double aiPenaltySaveWaitTimer;
        Random rnd = new Random();

        Color scoreboardColor = Color.White;

        GameMessageBox msgbox;

        /// <summary>
        /// show and displayTimer make "WINS!" blink on the final scoreboard, toggling every 0.5 s.
        /// </summary>
        bool show;
        double displayTimer;
        
        public bool Finished { get { return state == State.Finished; } }

        /// <summary>
        /// The home side shoots first. The camera is placed behind the penalty spot, and the goal
        /// callback registered here is removed in Dispose.
        /// </summary>
        public Match(Game game, Camera camera, Billboard billboard, Ball ball, Avatar p1, Avatar p2, Model goalText, string player1Name, string player2Name, CollisionSkin goalCollision, Tournament.Match match, SimpleInput allControllersInput)
            : base(game)
        {
            players[0] = new Player() { avatar = p1, name = player1Name };
            players[1] = new Player() { avatar = p2, name = player2Name };
            shooting = 0;
            goalkeeper = 1;

            // A PlayerID of -1 marks an AI avatar, so no input is looked up for it.
            if (p1.PlayerID != -1)
                this.player1Input = Game1.Input[p1.PlayerID];
            if(p2.PlayerID != -1)
                this.player2Input = Game1.Input[p2.PlayerID];

            this.allControllersInput = allControllersInput;

            this.textGoal = goalText;
            this.billboard = billboard;
            this.match = match;

            cam = camera;
            cam.MoveCamera(new Vector3(0.374f, 2.73f, -31.8f), 0.0f, -0.05f);

            this.ball = ball;

            goalColl = goalCollision;
            // From here on, contacts on the goal skin reach goalCollision_callbackFn, which is how
            // goals are detected.
            goalColl.callbackFn += new CollisionCallbackFn(goalCollision_callbackFn);

        }

        protected override void Dispose(bool disposing)
        {
            // Removing a new delegate works because C# delegates compare equal when the target and
            // method match.
            goalColl.callbackFn -= new CollisionCallbackFn(goalCollision_callbackFn);

            if (fade != null)
                fade.StartFadeUp();

            // The meter and the flags were added to Game.Components in LoadContent, so they are
            // taken out here with the match.
            Game.Components.Remove(shotPower);
            Game.Components.Remove(flagTeam1);
            Game.Components.Remove(flagTeam2);

            base.Dispose(disposing);
        }

        protected override void LoadContent()
        {
            // A separate ContentManager lets UnloadContent release this match's assets without
            // touching the game's shared content.
            content = new ContentManager(Game.Content.ServiceProvider, Game.Content.RootDirectory);

            spriteBatch = new SpriteBatch(Game.GraphicsDevice);

            texGoal = content.Load<Texture2D>(@"UI\Goal");
            texMiss = content.Load<Texture2D>(@"UI\Miss");

            texAnon = content.Load<Texture2D>(@"UI\Anon");

            texScoreboardBackground = content.Load<Texture2D>(@"Menu\Scoreboard\ScoreboardBackground");

            flagTeam1 = new AnimatedFlag(Game);
            flagTeam2 = new AnimatedFlag(Game);
            flagTeam1.Texture = match.Home.FlagTexture;
            flagTeam2.Texture = match.Away.FlagTexture;

            // The flags sit on either side of the pitch, 12 units left and right of centre, at
            // depth -68.
            flagTeam1.World = Matrix.CreateTranslation(new Vector3(-12.0f, 13.0f, -68.0f));
            flagTeam2.World = Matrix.CreateTranslation(new Vector3(12.0f, 13.0f, -68.0f));

            Game.Components.Add(flagTeam1);
            Game.Components.Add(flagTeam2);


            renderTarget = new RenderTarget2D(base.GraphicsDevice, Match.ScoreBoardWidth, Match.ScoreBoardHeight, false,
        SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            scoreboardFont = content.Load<SpriteFont>("ScoreboardFont");

            // add shooting meter
            Game.Components.Add(shotPower = new Shooting(Game));

            // Every player gets a score string of "0" and an empty shot list. A human player also
            // gets the anonymous picture if it has none.
            for (int i = 0; i < 2; i++)
            {
                if (players[i].avatar.PlayerID != -1)
                {
                    players[i].name = "Player";
                    if (players[i].texPic == null)
                        players[i].texPic = texAnon;
                }

                players[i].scoreString = "0";
                players[i].lstShots = new List<bool>();
            }

            // Names are taken from the tournament teams, replacing whatever the loop above set.
            players[0].name = this.match.Home.Name;
            players[1].name = this.match.Away.Name;

            // A name is replaced with a generic label when scoreboardFont.Contains rejects it.
            // XNA's SpriteFont.MeasureString throws on characters the font cannot draw, so the try
            // blocks below catch that case as well.
            if (!scoreboardFont.Contains(players[0].name))
                players[0].name = "Player 1";
            if (!scoreboardFont.Contains(players[1].name))
                players[1].name = "Player 2";

            try
            {
                scoreboardFont.MeasureString(players[0].name);
            }
            catch
            {
                players[0].name = "Player 1";
            }

            try
            {
                scoreboardFont.MeasureString(players[1].name);
            }
            catch
            {
                players[1].name = "Player 2";
            }

            // Fits each name into the scoreboard width before it is drawn.
            players[0].name = TextDrawer.ChopWords(scoreboardFont, new Rectangle(0, 50, ScoreBoardWidth, ScoreBoardHeight), players[0].name);
            players[1].name = TextDrawer.ChopWords(scoreboardFont, new Rectangle(0, 50, ScoreBoardWidth, ScoreBoardHeight), players[1].name);

            maxNumShots = 5;

            // The match starts hidden, with the meter off and the flags not drawn, until a caller
            // clears HideAll.
            HideAll = true;
            
            base.LoadContent();
        }

        public override void Initialize()
        {
            currentShot = -1;
            // In XNA, base.Initialize calls LoadContent, so shotPower and the shot lists exist
            // before NextShot uses them.
            base.Initialize();
            SoundManager.instance.PlaySound("CrowdLoop");

            // Because currentShot is -1, no fade is made. State becomes WaitForNextShot, and the
            // first Update moves it straight to Idle.
            NextShot();

            isReady = true;
        }

        /// <summary>
        /// Picks a grid target with x in {-1, -0.5, 0, 0.5, 1} and y in {0, 0.5, 1}, plus up to
        /// ±0.15 of jitter on each axis. For example, Next returning 1 gives x 0.5, and NextDouble
        /// 0.8 adds 0.09, giving 0.59. UpdatePlayers scales this to (x*4, 2+y*3, -15).
        /// </summary>
        private Vector2 TakeAIShot()
        {
            Vector2 returnValue = new Vector2();

            float xTarget = rnd.Next(-2, 3) * 0.5f;
            float yTarget = rnd.Next(0, 3) * 0.5f;
            returnValue.X = xTarget + (float)(((rnd.NextDouble() - 0.5)) * 0.3);
            returnValue.Y = yTarget + (float)(((rnd.NextDouble() - 0.5)) * 0.3);

            return returnValue;
        }

        protected override void UnloadContent()
        {
            SoundManager.instance.StopSound("CrowdLoop");

            // Removes the meter added in LoadContent, then frees this match's content,
            // renderTarget and spriteBatch.
            Game.Components.Remove(shotPower);
            content.Unload();
            renderTarget.Dispose();
            spriteBatch.Dispose();
            base.UnloadContent();
        }
        
        /// <summary>
        /// Chooses one of nine dive directions, with x and y each in {-0.5, 0, 0.5} and no jitter.
        /// </summary>
        private Vector2 SaveAI()
        {
            Vector2 returnValue = new Vector2();

            float xTarget = rnd.Next(-1, 2) * 0.5f;
            float yTarget = rnd.Next(-1, 2) * 0.5f;
            returnValue.X = xTarget;
            returnValue.Y = yTarget;

            return returnValue;
        }

        /// <summary>
        /// Runs every frame before the state switch in Update. It counts down the whistle, then
        /// handles the kicker, then the keeper.
        /// </summary>
        private void UpdatePlayers(GameTime gameTime)
        {
            double dt = gameTime.ElapsedGameTime.TotalSeconds;

            // reduce time until whistle gone
            if (whistleTime > 0.0)
            {
                whistleTime -= dt;
                // The ball body is disabled on each frame of the countdown, so it cannot move
                // before the kick.
                ball.PhysicsBody.DisableBody();
            }
            else whistleTime = 0.0;

            if (whistleTime <= 0.0)
            {
                // take call for kick
                if (players[shooting].avatar.PlayerID != -1)
                {
                    // A human kick waits for the meter to finish. The left stick aims it: for
                    // example, stick (0.5, 0) gives (2, 2, -5), which shotPower.CalculateForce
                    // then turns into the force passed to Shoot.
                    if (state == State.Idle && shotPower.Finished)
                    {
                        // get input
                        GamePadState gp = InputManager.Input.GP[players[shooting].avatar.PlayerID];
                        // translate to shoot action
                        Vector3 direction = shotPower.CalculateForce(new Vector3(gp.ThumbSticks.Left.X * 4.0f, 2.0f + gp.ThumbSticks.Left.Y * 3.0f, -5.0f));
                        players[shooting].avatar.Shoot(direction);
                        state = State.Shooting;
                    }
                }
                else
                {
                    if (state == State.Idle)
                    {
                        // An AI kick fires once its random delay runs out, with a fixed depth of
                        // -15.
                        aiShotWaitTime -= dt;
                        if (aiShotWaitTime <= 0.0)
                        {
                            Vector2 target = TakeAIShot();
                            Vector3 direction = new Vector3(target.X * 4.0f, 2.0f + target.Y * 3.0f, -15.0f);
                            players[shooting].avatar.Shoot(direction);
                            state = State.Shooting;
                        }
                    }
                }
            }

            if (players[goalkeeper].avatar.PlayerID != -1)
            {
                if ((state != State.WaitForButtonPress) && (!hasDived))
                {
                    // get input
                    GamePadState gp = InputManager.Input.GP[players[goalkeeper].avatar.PlayerID];

                    // change scales with frame time. For example, stick X 0.5 at 1/60 s gives
                    // about 0.0167, which passes the ±0.001 threshold.
                    float change = gp.ThumbSticks.Left.X * 2.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if ((change > 0.001f) || (change < -0.001f))
                    {
                        int side = 0;

                        // Inside a ±0.1 dead zone side stays 0. Pushing right gives -1 and pushing
                        // left gives 1.
                        if (gp.ThumbSticks.Left.X > 0.1f)
                            side = -1;
                        else if (gp.ThumbSticks.Left.X < -0.1f)
                            side = 1;

                        players[goalkeeper].avatar.Strafe(change, side);
                    }

                    
                    // if the player wants to dive, set him off
                    if ((gp.Buttons.X == ButtonState.Pressed) || (gp.Buttons.A == ButtonState.Pressed) || (gp.Buttons.B == ButtonState.Pressed))
                        players[goalkeeper].avatar.Dive(new Vector2(gp.ThumbSticks.Left.X, gp.ThumbSticks.Left.Y));
                }
            }
            else
            {
                // The AI keeper counts down only while a kick is being taken or the ball is in
                // flight.
                if ((state == State.Shooting) || (state == State.Shot))
                {
                    aiPenaltySaveWaitTimer -= dt;
                    if (aiPenaltySaveWaitTimer <= 0.0)
                    {
                        Vector2 target = SaveAI();
                        players[goalkeeper].avatar.Dive(new Vector2(target.X, target.Y));
                        // The large value stops a second AI dive on this kick. NextShot sets a
                        // fresh random delay.
                        aiPenaltySaveWaitTimer = 5000.0;
                    }
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            UpdatePlayers(gameTime);

            switch (state)
            {
                case State.Shooting:
                    // if ball moves start timer
                    if (ball.IsMoving)
                    {
                        // The ball gets 5 s after it starts moving to reach the goal skin. If it
                        // does not, MissedShot is called.
                        ballInPlayTime = 5.0;
                        state = State.Shot;
                    }
                    break;

                case State.Shot:
                    ballInPlayTime -= gameTime.ElapsedGameTime.TotalSeconds;
                    // if we've had too long and it hasn't gone in- miss
                    if (ballInPlayTime < 0.0)
                        MissedShot();
                    break;

                case State.Goal:
                    // Goal and Miss share this pattern. The check comes before the decrement, so
                    // NextShot runs on the first frame after the time goes negative.
                    if (nextShotTime < 0.0)
                    {
                        // start next shot
                        NextShot();
                    }
                    nextShotTime -= gameTime.ElapsedGameTime.TotalSeconds;
                    break;

                case State.Miss:
                    if (nextShotTime < 0.0)
                    {
                        // start next shot
                        NextShot();
                    }
                    nextShotTime -= gameTime.ElapsedGameTime.TotalSeconds;
                    break;

                case State.WaitForNextShot:
                    // On the first kick there is no fade, so roles are assigned and the ball reset
                    // immediately. Later kicks wait until the fade is fully black, so the reset
                    // happens off screen.
                    if (fade == null)
                    {
                        players[shooting].avatar.CurrentMode = Avatar.Mode.Shooting;
                        players[goalkeeper].avatar.CurrentMode = Avatar.Mode.Goalkeeper;
                        ball.Reset();
                        state = State.Idle;
                    }
                    else if (fade.IsBlack)
                    {
                        players[shooting].avatar.CurrentMode = Avatar.Mode.Shooting;
                        players[goalkeeper].avatar.CurrentMode = Avatar.Mode.Goalkeeper;
                     
                        ball.Reset();
                        fade.StartFadeUp();
                        state = State.Idle;
                    }
                    break;

                // Waits until the message box has removed itself from Components. If the game is
                // still in trial mode the match ends; otherwise NextShot carries on from the kick
                // where it stopped.
                case State.WaitForPurchase:
                    if (!Game.Components.Contains(msgbox))
                    {
                        if (Guide.IsTrialMode)
                        {
                            state = State.Finished;
                        }
                        else
                        {
                            NextShot();
                        }
                    }
                    break;

                // Runs for a single frame. It sets up the result scene, with the winner laughing
                // and the loser crying, adds a continue button and moves to WaitForButtonPress.
                case State.MatchWon:
                    cam.MoveCamera(new Vector3(0.118249229f, 0.9386201f, -44.410132f), 0.0f, 0.18212228f);

                    players[0].avatar.MoveAvatar(new Vector3(-1.8f, 0.02f, -48.7f), Matrix.CreateRotationY(MathHelper.Pi + 0.5f));
                    players[1].avatar.MoveAvatar(new Vector3(1.8f, 0.02f, -48.7f), Matrix.CreateRotationY(MathHelper.Pi - 0.5f));

                    players[winner].avatar.SetPresetAnimation(AvatarAnimationPreset.MaleLaugh);
                    players[winner == 0 ? 1 : 0].avatar.SetPresetAnimation(AvatarAnimationPreset.MaleCry);

                    shotPower.Visible = false;
                    Game.Components.Add(button = new PulseButton(Game, PulseButton.Button.A, PulseButton.StandardActions, new Vector2(640, 530)));

                    state = State.WaitForButtonPress;

                    break;

                case State.WaitForButtonPress:
                    // A Continue press on any controller ends the match.
                    for (int i = 0; i < InputManager.NumControllers; i++)
                    {
                        if (Game1.Input[i].ButtonPressed(SimpleInput.KeyAction.Continue))
                        {
                            SoundManager.instance.PlaySound("MenuConfirm");
                            Game.Components.Remove(button);
                            state = State.Finished;
                        }
                    }
                    break;
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Returns false for contacts involving the ball and true for all others. Only a ball
        /// contact while the state is Shot counts as a goal, so later contacts after the state has
        /// become Goal do not score again.
        /// </summary>
        bool goalCollision_callbackFn(CollisionSkin skin0, CollisionSkin skin1)
        {
            if ((skin0 == ball.PhysicsBody.CollisionSkin) || (skin1 == ball.PhysicsBody.CollisionSkin))
            {
                if (state == State.Shot)
                    ScoredShot();

                return false;

            }

            return true;
        }

        /// <summary>
        /// Records the goal in the score, the score string and the shot list, and starts the 5 s
        /// celebration before the next kick.
        /// </summary>
        private void ScoredShot()
        {
            nextShotTime = 5.0;
            state = State.Goal;
            players[shooting].score++;
            players[shooting].scoreString = players[shooting].score.ToString();
            players[shooting].lstShots.Add(true);
            (Game as Game1).CrowdJump = true;
            SoundManager.instance.PlaySound("crowd_cheering_after_goal_scored");
            billboard.PlayAnimation(Billboard.Animation.Goal);
            Game.Components.Add(new ShowText(Game, textGoal));
        }

        /// <summary>
        /// Records the miss in the shot list and gives the shorter 1.5 s pause before the next
        /// kick.
        /// </summary>
        private void MissedShot()
        {
            nextShotTime = 1.5;
            players[shooting].avatar.SetPresetAnimation(AvatarAnimationPreset.MaleAngry);
            state = State.Miss;
            players[shooting].lstShots.Add(false);
            SoundManager.instance.PlaySound("CrowdGoalMiss");
            billboard.PlayAnimation(Billboard.Animation.Miss);
        }

        /// <summary>
        /// Called after each kick and once from Initialize. The order matters: the trial stop after
        /// the fifth kick (currentShot 4) comes first, then the win check, then the resets, and
        /// only then the advance to the next kick index.
        /// </summary>
        private void NextShot()
        {
            if(currentShot == 4 && Guide.IsTrialMode)
            {
                Game.Components.Add(msgbox = new GameMessageBox(Game, GameMessageBox.MessageBoxTitle.Upgrade, allControllersInput, "You can play a full shootout in the full version! Would you like to upgrade to this now to unlock all features?", true, true));
                state = State.WaitForPurchase;
                return;
            }

            // CheckWon runs before currentShot advances, so a decided match never starts another
            // kick.
            if (CheckWon())
            {
                state = State.MatchWon;
                return;
            }

            (Game as Game1).CrowdJump = false;

            // No fade is made before the first kick. For later kicks, one is added only if it is
            // not already among the components.
            if (!Game.Components.Contains(fade))
                if (currentShot != -1)
                Game.Components.Add(fade = new FadeInOut(Game, false));

            hasDived = false;
            whistleTime = 2.0;

            SoundManager.instance.PlaySound("whistle");

            // reset timer (for ai)
            aiPenaltySaveWaitTimer = rnd.NextDouble() * 3.0;
            aiShotWaitTime = rnd.NextDouble() * 0.5;

            // update shooting/goalkeeper
            currentShot++;

            // Even kick indexes give home the ball. For example, currentShot 3 means away shoots
            // and home keeps goal.
            if (currentShot % 2 == 0)
            {
                shooting = 0;
                goalkeeper = 1;
            }
            else
            {
                shooting = 1;
                goalkeeper = 0;
            }

            DeduceShotPowerVisibility();
            state = State.WaitForNextShot;
        }

        /// <summary>
        /// Points the meter at the shooter's input and resets it. If the shooter is AI, the meter
        /// is disabled and hidden.
        /// </summary>
        private void DeduceShotPowerVisibility()
        {
            if (shooting == 0)
            {
                if (player1Input != null)
                {
                    shotPower.CurrentInput = player1Input;
                    shotPower.Reset();
                    shotPower.Enabled = shotPower.Visible = true;
                }
                else
                    shotPower.Enabled = shotPower.Visible = false;
            }
            else
            {
                if (player2Input != null)
                {
                    shotPower.CurrentInput = player2Input;
                    shotPower.Reset();
                    shotPower.Enabled = shotPower.Visible = true;
                }
                else
                    shotPower.Enabled = shotPower.Visible = false;
            }

            // HideAll and MatchWon hide the meter but leave its Enabled setting as chosen above.
            if (hideAll || state == State.MatchWon)
                shotPower.Visible = false;
        }
        
        /// <summary>
        /// A side wins once its score exceeds the other side's score plus the kicks that side has
        /// left. For example, with 5 kicks each, home 3 from 4 and away 1 from 4 gives away a best
        /// of 1+1=2, and 3&gt;2 means home wins.
        /// </summary>
        private bool CheckWon()
        {
            int s1CanMax = maxNumShots - players[0].lstShots.Count;

            int s2CanMax = maxNumShots - players[1].lstShots.Count;

            int s1Max = players[0].score + s1CanMax;
            int s2Max = players[1].score + s2CanMax;


            if (players[0].score > s2Max)
            {
                winner = 0;
                return true;
            }
            if (players[1].score > s1Max)
            {
                winner = 1;
                return true;
            }

            // Full rounds that are not level have already returned above, so this only extends a
            // level shootout by one kick each. For example, 4-4 after 5 each sets maxNumShots to
            // 6.
            if (players[0].lstShots.Count == maxNumShots && players[1].lstShots.Count == maxNumShots)
            {
                maxNumShots++;
            }

            return false;
        }

        /// <summary>
        /// During play it draws the background, the scores and the names. After the win it draws "a
        /// - b", the winner's name and a blinking "WINS!".
        /// </summary>
        public void DrawScoreboard(GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;

            if (state != State.WaitForButtonPress && state != State.Finished)
            {
                
                spriteBatch.Draw(texScoreboardBackground, Vector2.Zero, Color.White);

                TextDrawer.DrawScaledText(spriteBatch, scoreboardFont, players[0].scoreString, new Rectangle(0, 80, 78, 60), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, scoreboardColor, 1.5f, true);
                TextDrawer.DrawScaledText(spriteBatch, scoreboardFont, players[1].scoreString, new Rectangle(178, 136, 28, 60), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, scoreboardColor, 1.5f, true);

                TextDrawer.DrawText(spriteBatch, scoreboardFont, players[0].name, new Rectangle(0, 5, ScoreBoardWidth, ScoreBoardHeight), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, scoreboardColor);
                TextDrawer.DrawText(spriteBatch, scoreboardFont, players[1].name, new Rectangle(0, 5, ScoreBoardWidth, ScoreBoardHeight - 10), TextHorizontalAlignment.Center, TextVerticalAlignment.Bottom, scoreboardColor);
            }
            else
            {
                TextDrawer.DrawScaledText(spriteBatch, scoreboardFont, players[0].scoreString, new Rectangle(0, 15, 78, 60), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, scoreboardColor, 1.5f, true);
                TextDrawer.DrawScaledText(spriteBatch, scoreboardFont, " - ", new Rectangle(0, 15, ScoreBoardWidth, 60), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, scoreboardColor, 1.5f, true);
                TextDrawer.DrawScaledText(spriteBatch, scoreboardFont, players[1].scoreString, new Rectangle(178, 15, 28, 60), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, scoreboardColor, 1.5f, true);

                if (winner != -1)
                {
                    TextDrawer.DrawText(spriteBatch, scoreboardFont, players[winner].name, new Rectangle(0, 80, ScoreBoardWidth, 90), TextHorizontalAlignment.Right, TextVerticalAlignment.Bottom, scoreboardColor);
                }
                // The blink timer advances in draw calls, so its rate follows the time passed in
                // to each DrawScoreboard call.
                displayTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                if (displayTimer < 0.0)
                {
                    show = !show;
                    displayTimer = 0.5;
                }
                if (show)
                    TextDrawer.DrawText(spriteBatch, scoreboardFont, "WINS!", new Rectangle(0, 180, ScoreBoardWidth, ScoreBoardHeight), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, scoreboardColor);
            }
            spriteBatch.End();

            // SpriteBatch.End leaves its own depth and blend states on the device, so the 3D
            // defaults are restored for later drawing.
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.BlendState = BlendState.Opaque;
        }

        public override void Draw(GameTime gameTime)
        {
            // The flags are drawn directly with the match camera, and only while the match is not
            // hidden.
            if (!HideAll)
            {
                flagTeam1.Draw(cam);
                flagTeam2.Draw(cam);
            }
           
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            spriteBatch.End();

            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.BlendState = BlendState.Opaque;
            base.Draw(gameTime);
        }
    }
}
