/*
 * Runs the penalty shootout. Initialize registers the input components and loads save data, builds
 * an immovable ground box and a goal box in the JigLibX physics system, and adds the camera, ball,
 * billboard and GUI, and LoadContent fills the GUI with its screens. Each Update either runs only
 * the pause menu, or steps physics and all components and then makes at most one move: select
 * players to loading screen, loading screen to a new Match, finished Match to main menu, or
 * opening the pause menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using JigLibX.Physics;
using JigLibX.Collision;
using JigLibX.Geometry;
using Lutas;
using Lutas.GUI;
using PenaltyShootout.Menu;

namespace PenaltyShootout
{
    public class Game1 : Game
    {
        /// <summary>
        /// One SimpleInput per controller, indexed by PlayerIndex; Helpers.CheckButtonStarted reads
        /// them and stores in PrimaryController the index that pressed A.
        /// </summary>
        public static SimpleInput[] Input = new SimpleInput[InputManager.NumControllers];
        public static int PrimaryController;
        public static GamePadState[] ControllerStates = new GamePadState[InputManager.NumControllers];

        /// <summary>
        /// The direction the light travels, downwards: normalised, (-0.5, -1, -0.5) becomes about
        /// (-0.41, -0.82, -0.41).
        /// </summary>
        public static Vector3 vLightDirection = Vector3.Normalize(new Vector3(-0.5f, -1.0f, -0.5f));
        public static Vector3 vAmbient = new Vector3(0.4f);
        public static Vector3 vDiffuse = new Vector3(0.8f);

        public static Vector2 TextShadowDistance = new Vector2(3, 3);
        public static Color TextShadowColour = new Color(0, 0, 0, 160);

        public bool CrowdJump;

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Flattens models along the light onto the plane y = 0.005, just above the ground box's
        /// top face at y = 0.
        /// </summary>
        Matrix shadow = Matrix.CreateShadow(-vLightDirection, new Plane(Vector3.Up, -0.005f));

        PhysicsSystem physics;
        CollisionSkin goalSkin;

        Camera camera;
        Ball ball;
        Billboard billboard;
        Model goalText;

        SimpleInput allControllersInput;
        GUIManager gui;
        MainMenu mainMenu;
        SelectPlayers selectPlayers;
        LoadingScreen loadingScreen;

        Match match;
        PauseMenu pauseMenu;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            // Draw places sprites at fixed pixel positions for this 1280 by 720 buffer.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            Components.Add(new InputManager(this, InputManager.EnabledInput.Keyboard | InputManager.EnabledInput.Controller));
            for (int i = 0; i < Input.Length; i++)
                Components.Add(Input[i] = new SimpleInput(this, (PlayerIndex)i));
            // PlayerIndex -1 makes the input that serves every controller; the GUI, pause check
            // and pause menu read it.
            Components.Add(allControllersInput = new SimpleInput(this, (PlayerIndex)(-1)));

            SaveData.CreateSaveDataObject(this);
            SaveData.Load();

            // The pitch and the goal: the goal box sits behind the goal line, around the keeper
            physics = new PhysicsSystem();
            physics.CollisionSystem = new CollisionSystemBrute();
            // Ground: x from -50 to 50, z from -100 to 100, one unit deep, top face at y = 0.
            AddImmovableBox(new Vector3(-50, -1, -100), new Vector3(100, 1, 200));
            // 7.32 wide (x -3.66 to 3.66), 2.44 high, from z = -51.5 to -49.2; the skin is kept to
            // hand to each Match.
            goalSkin = AddImmovableBox(new Vector3(-3.66f, 0, -51.5f), new Vector3(7.32f, 2.44f, 2.3f));

            Components.Add(camera = new Camera(this));
            Components.Add(ball = new Ball(this, camera));
            Components.Add(billboard = new Billboard(this));
            Components.Add(gui = new GUIManager(this, allControllersInput));

            base.Initialize();
            // The ball's body is read only after base.Initialize has initialised the components,
            // the ball among them.
            physics.CollisionSystem.AddCollisionSkin(ball.PhysicsBody.CollisionSkin);
        }

        /// <summary>
        /// Builds a static box from its minimum corner and side lengths, with NotBouncyRough
        /// (elasticity 0.2, friction 0.8 in the material table), and registers its skin.
        /// </summary>
        CollisionSkin AddImmovableBox(Vector3 corner, Vector3 size)
        {
            Body body = new Body();
            CollisionSkin skin = new CollisionSkin(body);
            skin.AddPrimitive(new Box(corner, Matrix.Identity, size), (int)MaterialTable.MaterialID.NotBouncyRough);
            body.CollisionSkin = skin;
            body.Immovable = true;
            body.EnableBody();
            physics.CollisionSystem.AddCollisionSkin(skin);
            return skin;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            goalText = Content.Load<Model>(@"Text\Goal");

            gui.BackgroundScreen = new BackgroundScreen();
            gui.BackgroundScreen.LoadContent(Content);
            gui.SetTransition(new FadeTransition(this, Color.Black));
            gui.Add(new StartScreen(this));
            gui.Add(mainMenu = new MainMenu(this, camera, ball, Content.Load<SpriteFont>("Title")));
            gui.Add(selectPlayers = new SelectPlayers(this));
            gui.Add(loadingScreen = new LoadingScreen(this));

            // Components added while the game loads are not initialised by it
            foreach (Avatar avatar in new Avatar[] { mainMenu.AvatarP1, mainMenu.AvatarP2 })
            {
                avatar.Initialize();
                for (int i = 0; i < 7; i++)
                    avatar.PreLoadAnim(i);
            }
        }

        protected override void Update(GameTime gameTime)
        {
            ControllerStates = InputManager.Input.GP;
            SoundManager.instance.Update();

            // While paused, physics and base.Update are skipped, so no component moves; the pause
            // menu, though in Components, is updated by hand here.
            if (pauseMenu != null)
            {
                // Only the pause menu runs while the game is paused
                pauseMenu.Update(gameTime);
                if (pauseMenu.CurrentState == PauseMenu.State.Finished)
                {
                    Components.Remove(pauseMenu);
                    pauseMenu.Dispose();
                    pauseMenu = null;
                    match.HideAll = false;
                }
                return;
            }

            physics.Integrate((float)gameTime.ElapsedGameTime.TotalSeconds);
            base.Update(gameTime);

            // At most one of these branches runs a frame, tried in this order.
            if (gui.Current == selectPlayers && selectPlayers.Finished)
            {
                gui.MoveTo(loadingScreen.Name);
            }
            else if (gui.Current == loadingScreen && match == null)
            {
                // StartMatch sets match, so this fires once per visit to the loading screen.
                StartMatch();
            }
            else if (match != null && match.Finished)
            {
                EndMatch();
            }
            else if (match != null && allControllersInput.ButtonPressed(SimpleInput.KeyAction.Pause))
            {
                match.HideAll = true;
                Components.Add(pauseMenu = new PauseMenu(this, spriteBatch, Content.Load<Texture2D>(@"Menu\button"),
                    Content.Load<SpriteFont>("Group"), PauseMenu.DefaultMenuFromStrings(new string[] { "Return", "Toggle", "Buy" }),
                    new Vector2(440, 120), allControllersInput, 120, -1, Guide.IsTrialMode, new Vector2(800, 620)));
            }
        }

        void StartMatch()
        {
            Tournament.Match details = gui.GetData<Tournament.Match>("Match");
            // Each avatar is reloaded for the controller assigned to its side before the Match
            // takes it.
            mainMenu.AvatarP1.ReloadAvatar(details.Home.AssignedController);
            mainMenu.AvatarP2.ReloadAvatar(details.Away.AssignedController);

            Components.Add(match = new Match(this, camera, billboard, ball, mainMenu.AvatarP1, mainMenu.AvatarP2, goalText,
                details.Home.Name, details.Away.Name, goalSkin, details, allControllersInput));
            billboard.SetMatch(match);
            match.HideAll = false;
            gui.Visible = false;
        }

        void EndMatch()
        {
            Components.Remove(match);
            match.Dispose();
            // Clearing match lets the loading-screen branch start the next match.
            match = null;
            gui.Visible = true;
            gui.MoveTo(mainMenu.Name);
        }

        protected override void Draw(GameTime gameTime)
        {
            // The billboard draws before the back buffer is cleared; its Frame is shown below.
            if (match != null)
                billboard.DrawScoreboard(gameTime);

            GraphicsDevice.Clear(Color.CornflowerBlue);

            if (match != null)
            {
                // SpriteBatch leaves its own blend and depth states on the device, so they are
                // reset before the 3D models.
                GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                GraphicsDevice.BlendState = BlendState.Opaque;
                ball.DrawShadow(shadow);
                ball.DrawBall();
                foreach (Avatar avatar in new Avatar[] { mainMenu.AvatarP1, mainMenu.AvatarP2 })
                {
                    avatar.DrawShadow(shadow);
                    avatar.DrawAvatar(camera.View);
                }

                spriteBatch.Begin();
                // A 256-pixel square from x 1004 to 1260, 20 pixels in from the right edge of the
                // 1280-wide buffer.
                spriteBatch.Draw(billboard.Frame, new Rectangle(1004, 20, 256, 256), Color.White);
                spriteBatch.End();
            }

            // Components draw after the scene and so over it.
            base.Draw(gameTime);
        }
    }
}
