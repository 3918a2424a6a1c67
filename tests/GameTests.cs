/*
 * Plays the game end to end through its menus, player selection, kicks and pause menu by writing
 * gamepad states and stepping Update by reflection. The constructor must run in order: set trial
 * mode, run one frame, install TestInput, then centre every pad. Helpers build on one another:
 * Press on Step, ToMainMenu on Press, ToSelectPlayers on ToMainMenu, ToMatch on ToSelectPlayers,
 * and Kick waits for a shot before pressing. State lives beyond one test in static fields: kept,
 * SaveData.data, Guide.IsTrialMode and SoundManager.instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Lutas;
using Lutas.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PenaltyShootout;
using PenaltyShootout.Menu;
using Xunit;

namespace Tests
{
    // Drives the real Game1 under Xvfb: RunOneFrame starts it, then the test's own input (an InputManager that never
    // reads the devices) takes over and the test steps the game's Update one 60th of a second at a time.
    public class GameTests : IDisposable
    {
        /// <summary>
        /// Its Update does nothing, so the gamepad states written by Pad stay as set until the test
        /// changes them.
        /// </summary>
        class TestInput : InputManager
        {
            public TestInput(Game game) : base(game, EnabledInput.Controller) { }
            public override void Update(GameTime gameTime) { }
        }

        /// <summary>
        /// Every game the tests create stays reachable here for the rest of the process; Dispose
        /// explains why.
        /// </summary>
        static readonly List<Game1> kept = new List<Game1>();
        /// <summary>
        /// The protected Game1.Update, looked up once so Step can call it without the game loop.
        /// </summary>
        static readonly MethodInfo update = typeof(Game1).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance);
        /// <summary>
        /// Stick aims given to Kick: in the match tests OnTarget scores and Wide misses.
        /// </summary>
        static readonly Vector2 OnTarget = new Vector2(-0.5f, 0.5f);
        static readonly Vector2 Wide = new Vector2(1, 0);
        readonly Game1 game;
        /// <summary>
        /// Carries total game time across Step calls within one test.
        /// </summary>
        GameTime time = new GameTime();

        public GameTests()
        {
            // Trial mode is set before the game is made; tests that need the full game turn it
            // off, and Dispose turns it back on for the next test.
            Guide.IsTrialMode = true;
            game = new Game1();
            game.RunOneFrame();
            kept.Add(game);
            // Only built for its effect; the instance is not stored.
            new TestInput(game);
            // Every controller starts with a centred stick and no buttons down.
            for (int i = 0; i < InputManager.NumControllers; i++)
                Pad(i, Vector2.Zero);
        }

        // The game is kept and not disposed: disposing a Game shuts MonoGame's sound system down for the whole process,
        // and a collected Game's window is destroyed by its finalizer on another thread, which breaks the X connection.
        public void Dispose()
        {
            Guide.IsTrialMode = true;
        }

        /// <summary>
        /// Looked up on each use because components come and go; Match and Shooting use
        /// SingleOrDefault, so they are null outside a match.
        /// </summary>
        GUIManager Gui { get { return game.Components.OfType<GUIManager>().Single(); } }
        Match Match { get { return game.Components.OfType<Match>().SingleOrDefault(); } }
        Shooting Shooting { get { return game.Components.OfType<Shooting>().SingleOrDefault(); } }
        Billboard Billboard { get { return game.Components.OfType<Billboard>().Single(); } }

        void Step(int frames = 1)
        {
            // TicksPerSecond / 60 is integer division: 10,000,000 / 60 = 166,666 ticks, about
            // 16.67 ms per frame.
            TimeSpan dt = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
            for (int i = 0; i < frames; i++)
            {
                time = new GameTime(time.TotalGameTime + dt, dt);
                update.Invoke(game, new object[] { time });
            }
        }

        void StepUntil(Func<bool> condition)
        {
            // Gives up after 1200 frames, 20 s of game time; the assert then fails if the
            // condition never came true.
            for (int i = 0; i < 1200 && !condition(); i++)
                Step();
            Assert.True(condition());
        }

        void Pad(int pad, Vector2 stick, params Buttons[] buttons)
        {
            // Only the left stick and buttons are set; the right stick and both triggers stay at
            // zero.
            InputManager.Input.GP[pad] = new GamePadState(stick, Vector2.Zero, 0, 0, buttons);
        }

        /// <summary>
        /// Two frames per Press, the first with the button down and the second with it up.
        /// </summary>
        void Press(Buttons button, int pad = 0)
        {
            Pad(pad, Vector2.Zero, button);
            Step();
            Pad(pad, Vector2.Zero);
            Step();
        }

        void ToMainMenu()
        {
            // Two seconds of game time on the start screen before Start is pressed.
            Step(120);
            Press(Buttons.Start);
        }

        void ToSelectPlayers()
        {
            ToMainMenu();
            Press(Buttons.A);
            Step(2);
            // A chooses Play, two frames pass, then A again reaches SelectPlayers.
            Press(Buttons.A);
        }

        // Pad 0 takes the home side; with awayPad the away side is human too
        void ToMatch(int awayPad = -1)
        {
            ToSelectPlayers();
            // DPadLeft on pad 0 gives it the home side, and DPadRight on another pad gives that
            // pad the away side, as the selection test asserts.
            Press(Buttons.DPadLeft, 0);
            if (awayPad != -1)
                Press(Buttons.DPadRight, awayPad);
            Press(Buttons.A);
            Step(2);
        }

        // Waits for the shooter's power bar, runs it for powerFrames, then aims with the stick as it stops
        void Kick(int pad, Vector2 stick, int powerFrames = 66)
        {
            // Waits until the shooter is ready for a new shot.
            StepUntil(() => Shooting.Enabled && !Shooting.Finished);
            Press(Buttons.A, pad);
            Step(powerFrames);
            // A is held for one frame with the stick at the aim, then released with the stick
            // still held for two frames, then the stick is centred.
            Pad(pad, stick, Buttons.A);
            Step();
            Pad(pad, stick);
            Step(2);
            Pad(pad, Vector2.Zero);
        }

        [Fact]
        public void SaveData_SaveThenLoad_BringsTheOptionsBack()
        {
            SaveData.data.soundOn = false;
            SaveData.data.musicOn = true;
            SaveData.Save();

            // Defaults are restored and musicOn flipped, so only Load can bring back the saved
            // values.
            SaveData.data.SetDefaultSettings();
            SaveData.data.musicOn = false;
            SaveData.Load();

            Assert.False(SaveData.data.soundOn);
            Assert.True(SaveData.data.musicOn);

            // A cut-short options file, then a container that can't be opened: loading ends, with its message
            string container = Path.Combine(AppContext.BaseDirectory, "Storage", "PenaltyShootout");
            string options = Path.Combine(container, "options.sav");
            // A two-byte options file, too short to hold the options.
            File.WriteAllBytes(options, new byte[] { 1, 0 });
            SaveData.Load();
            Assert.False(SaveData.IsLoading);
            File.Delete(options);
            // The container directory is set aside and a file put at its path, so the container
            // cannot be opened as a directory.
            Directory.Move(container, container + ".kept");
            try
            {
                File.WriteAllText(container, "");
                SaveData.Load();
                Assert.False(SaveData.IsLoading);
                // No message box is shown for this failure.
                Assert.Empty(game.Components.OfType<GameMessageBox>());
            }
            finally
            {
                // Restores the real container whatever the asserts did.
                File.Delete(container);
                Directory.Move(container + ".kept", container);
            }
        }

        [Fact]
        public void StartScreen_Continue_MovesToMainMenu()
        {
            Assert.IsType<StartScreen>(Gui.Current);
            ToMainMenu();
            Assert.Equal("MainMenu", Gui.Current.Name);
        }

        [Fact]
        public void MainMenu_Play_StoresMatchAndMovesToSelectPlayers()
        {
            ToSelectPlayers();

            Assert.Equal("SelectPlayers", Gui.Current.Name);
            // SelectPlayers reads the match that the main menu stored in the GUI under "Match".
            Tournament.Match match = Gui.GetData<Tournament.Match>("Match");
            Assert.Equal("Player", match.Home.Name);
            Assert.NotEqual(match.Home.FlagTexture, match.Away.FlagTexture);
        }

        [Fact]
        public void MainMenu_Back_ExitsTheGame()
        {
            bool exiting = false;
            game.Exiting += (sender, args) => exiting = true;
            ToMainMenu();

            Press(Buttons.Back);
            // Runs one frame through the game's own loop before checking that the Exiting event
            // fired.
            game.RunOneFrame();

            Assert.True(exiting);
        }

        [Fact]
        public void MainMenu_Play_MovesTheCameraAndTheNextMoveStartsThere()
        {
            ToMainMenu();
            Press(Buttons.A);
            Step(90);
            Camera camera = game.Components.OfType<Camera>().First();

            camera.MoveCamera(new Vector3(0, 2, -30), 0, 0);
            // Matrix.Invert(View).Translation is the camera's world position; the check is that
            // after one step it is within 0.1 of (-5, 1, 0).
            Step();

            Assert.True(Vector3.Distance(new Vector3(-5, 1, 0), Matrix.Invert(camera.View).Translation) < 0.1f);
        }

        [Fact]
        public void MainMenu_AfterAskingToSignIn_SecondPlayerCanStillLeave()
        {
            Guide.IsTrialMode = false;
            ToMainMenu();
            Press(Buttons.A);
            Step(2);
            MainMenu menu = (MainMenu)Gui.Current;
            // A on pad 1 joins a second player, whose PlayerID becomes 1.
            Press(Buttons.A, 1);
            Assert.Equal(1, menu.AvatarP2.PlayerID);

            Press(Buttons.Y);
            // After Y on pad 0, B on pad 1 must still take player 2 out, leaving PlayerID at -1.
            Press(Buttons.B, 1);

            Assert.Equal(-1, menu.AvatarP2.PlayerID);
        }

        [Fact]
        public void SoundManager_StopSound_StopsThePlayingSound_AndNothingPlaysWhenDisabled()
        {
            // Reaches the private audio field and its ActiveCues list so the test can count the
            // CrowdLoop cues that are playing.
            object audio = typeof(SoundManager).GetField("audio", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SoundManager.instance);
            var cues = (List<Microsoft.Xna.Framework.Audio.Cue>)audio.GetType().GetField("ActiveCues", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(audio);
            Func<int> crowds = () => cues.Count(c => c.Name == "CrowdLoop" && c.IsPlaying);
            int before = crowds();

            SoundManager.instance.PlaySound("CrowdLoop");
            Assert.Equal(before + 1, crowds());
            SoundManager.instance.StopSound("CrowdLoop");
            Assert.Equal(before, crowds());

            // With the manager disabled, PlaySound adds no cue.
            SoundManager.instance.Enabled = false;
            SoundManager.instance.PlaySound("CrowdLoop");
            SoundManager.instance.Enabled = true;
            Assert.Equal(before, crowds());
        }

        [Fact]
        public void MainMenu_RandomNames_CanBeAnyOfTheList()
        {
            // GetRandomName is private and static; with 1000 draws, Fred must come up at least
            // once.
            MethodInfo name = typeof(MainMenu).GetMethod("GetRandomName", BindingFlags.NonPublic | BindingFlags.Static);
            var names = new HashSet<string>();
            for (int i = 0; i < 1000; i++)
                names.Add((string)name.Invoke(null, new object[] { AvatarBodyType.Male }));
            Assert.Contains("Fred", names);
        }

        [Fact]
        public void SoundManager_LevelMusic_PlaysWhenMusicIsOn()
        {
            // Passes if playing and stopping the level music throws nothing.
            SaveData.data.musicOn = true;
            SoundManager.instance.PlayLevelMusic();
            SoundManager.instance.StopMusic();
        }

        [Fact]
        public void SelectPlayers_NeedsASideAndAsksForTheFullGameForTwoHumanSides()
        {
            ToSelectPlayers();
            Tournament.Match match = Gui.GetData<Tournament.Match>("Match");

            // With no side chosen, A leaves the screen unchanged.
            Press(Buttons.A);
            Assert.Equal("SelectPlayers", Gui.Current.Name);

            Press(Buttons.DPadLeft, 0);
            Press(Buttons.DPadRight, 1);
            Assert.Equal(0, match.Home.AssignedController);
            Assert.Equal(1, match.Away.AssignedController);

            // In trial mode, with two human sides, A shows one message box and does not start the
            // match.
            Press(Buttons.A);
            Assert.Equal("SelectPlayers", Gui.Current.Name);
            Assert.Single(game.Components.OfType<GameMessageBox>());

            // DPadLeft on pad 1 frees the away side again, setting it back to -1.
            Press(Buttons.DPadLeft, 1);
            Assert.Equal(-1, match.Away.AssignedController);
        }

        [Fact]
        public void Match_ShotIntoTheGoalScores_WideShotMissesAfterFiveSeconds()
        {
            ToMatch();
            Assert.Equal("LoadingScreen", Gui.Current.Name);

            Assert.Equal(1.1f, game.Components.OfType<Ball>().Single().PhysicsBody.Mass, 3);
            // The avatar's body is a private field, read through LutasTestGame.Field.
            Assert.Equal(5f, LutasTestGame.Field<JigLibX.Physics.Body>(game.Components.OfType<Avatar>().First(), "body").Mass, 3);
            MethodInfo aiShot = typeof(Match).GetMethod("TakeAIShot", BindingFlags.NonPublic | BindingFlags.Instance);
            float right = -1;
            // The largest X over 200 AI shots must pass 0.75.
            for (int i = 0; i < 200; i++)
                right = Math.Max(right, ((Vector2)aiShot.Invoke(Match, null)).X);
            Assert.True(right > 0.75f);

            Kick(0, OnTarget);
            StepUntil(() => game.Components.OfType<ShowText>().Any());
            StepUntil(() => Billboard.Frame.Name.Contains("Goal"));

            Kick(0, Wide, 20);
            // Kick has already stepped three frames; 5 * 60 - 60 = 240 more frames, four seconds,
            // pass without a Miss before the test waits for it.
            Step(5 * 60 - 60);
            Assert.DoesNotContain("Miss", Billboard.Frame.Name ?? "");
            StepUntil(() => (Billboard.Frame.Name ?? "").Contains("Miss"));
        }

        [Fact]
        public void Match_TiedAfterFiveShotsEach_GoesToSuddenDeath()
        {
            Guide.IsTrialMode = false;
            ToMatch(awayPad: 1);

            // Ten shots taken in turn by pads 0 and 1, all on target, end level at five each.
            for (int shot = 0; shot < 10; shot++)
                Kick(shot % 2, OnTarget);
            Kick(0, OnTarget);
            // After the home side scores the sixth shot, no winner is set until the away side has
            // shot.
            Assert.Equal(-1, Match.Winner);

            Kick(1, Wide, 20);
            StepUntil(() => Match.Winner != -1);
            Assert.Equal(0, Match.Winner);

            StepUntil(() => game.Components.OfType<PulseButton>().Any());
            Match ended = Match;
            // Leaving the result removes the Match and disposes its goal texture and render
            // target.
            Press(Buttons.A);
            Assert.Null(Match);
            Assert.Equal("MainMenu", Gui.Current.Name);
            Assert.True(LutasTestGame.Field<Texture2D>(ended, "texGoal").IsDisposed);
            Assert.True(LutasTestGame.Field<RenderTarget2D>(ended, "renderTarget").IsDisposed);
        }

        [Fact]
        public void Match_InTrialMode_StopsAfterTheFifthShot()
        {
            ToMatch();

            for (int shot = 0; shot < 3; shot++)
                Kick(0, OnTarget);
            StepUntil(() => game.Components.OfType<GameMessageBox>().Any());
            GameMessageBox box = game.Components.OfType<GameMessageBox>().Single();
            bool exiting = false;
            game.Exiting += (sender, args) => exiting = true;

            // Declined as a person does: B held for a few frames
            Pad(0, Vector2.Zero, Buttons.B);
            // B is held for five frames, then released and two frames stepped before the frame run
            // through the game loop.
            Step(5);
            Pad(0, Vector2.Zero);
            Step(2);
            game.RunOneFrame();

            Assert.False(exiting);
            Assert.Null(Match);
            Assert.Equal("MainMenu", Gui.Current.Name);
            // Declining closes the box and disposes its sprite batch, and the game does not exit.
            Assert.True(LutasTestGame.Field<SpriteBatch>(box, "spriteBatch").IsDisposed);
        }

        [Fact]
        public void Match_Pause_OpensTheMenuAndHidesTheMatchUntilItCloses()
        {
            ToMatch();
            Press(Buttons.Start);
            PauseMenu pause = game.Components.OfType<PauseMenu>().Single();

            // Sixty frames pass with the pause menu open before DPadDown moves to item 1.
            Step(60);
            Press(Buttons.DPadDown);
            Assert.Equal(1, pause.SelectedItem);
            Assert.True(Match.HideAll);

            // A on item 1 closes the pause menu, shows the match again and disposes the overlay
            // texture.
            Press(Buttons.A);
            Assert.Empty(game.Components.OfType<PauseMenu>());
            Assert.False(Match.HideAll);
            Assert.True(LutasTestGame.Field<Texture2D>(pause, "texOverlay").IsDisposed);
        }
    }
}
