/*
 * Runs the title screen as a Screen. On its first update it releases a sheet of star particles
 * along the top edge, then slides four title images in one after another, and finally shows a
 * pulsing Start prompt. A Continue press in that last phase removes the prompt and tells the
 * manager to move to MainMenu. LoadContent must run before Update, because it loads the images,
 * registers the particle component and starts the menu music. OnResume adds a new prompt and
 * OnLeave removes the current one.
 */
using Microsoft.Xna.Framework;
using Lutas.GUI;
using Microsoft.Xna.Framework.Graphics;
using Lutas;
using System;
using JigLibX.Math;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace PenaltyShootout.Menu
{
    public class StartScreen : Screen
    {
        private Texture2D textLogo;
        private State state;
        /// <summary>
        /// The four title pieces, animated strictly in index order through curItem.
        /// </summary>
        private TextItem[] items = new TextItem[4];
        const float TransitionTime = 400f; // millis
        private PulseButton pressStartButton;
        private int curItem;
        Random rnd = new Random();
        private Game game;
        private Particles particles;
        public override bool AcceptDefaultBackButton
        {
            get
            {
                return false;
            }
        }

        public StartScreen(Game game) : base("StartScreen")
        {
            state = State.Begin;
            this.game = game;
        }

        public override void LoadContent(ContentManager content)
        {
            // Each piece starts off-screen on a different side: above (y = -50), right (x = 1400),
            // below (y = 1000) and left (x = -530).
            items[0] = new TextItem
                           {
                               dest = new Vector2(431, 101),
                               pos = new Vector2(431, -50),
                               texture = content.Load<Texture2D>("Menu//Avatar"),
                               TimeLeft = TransitionTime
                           };
            items[1] = new TextItem
                           {
                               dest = new Vector2(657, 117),
                               pos = new Vector2(1400, 117),
                               texture = content.Load<Texture2D>("Menu//Euro"),
                               TimeLeft = TransitionTime
                           };
            items[2] = new TextItem
                           {
                               dest = new Vector2(438, 183),
                               pos = new Vector2(438, 1000),
                               texture = content.Load<Texture2D>("Menu//Penalty"),
                               TimeLeft = TransitionTime
                           };
            items[3] = new TextItem
                           {
                               dest = new Vector2(375, 250),
                               pos = new Vector2(-530, 250),
                               texture = content.Load<Texture2D>("Menu//Shootout"),
                               TimeLeft = TransitionTime
                           };
            // The particle system is registered as a game component and initialized here, with
            // rotation enabled.
            game.Components.Add(particles = new Particles(game,
                new StaticCamera(),
                content.Load<Texture2D>("Menu/star"), 1000f, 500f*4, 500)
            );
            particles.Initialize();
            particles.RotationEnabled = true;
            base.LoadContent(content);
            SoundManager.instance.PlayMenuMusic();
        }

        public override void OnResume()
        {
            game.Components.Add(
                pressStartButton = new PulseButton(
                    game,
                    PulseButton.Button.Start,
                    PulseButton.StandardActions,
                    new Vector2(640, 500))
            );
            base.OnResume();
        }

        public override void OnLeave()
        {
            game.Components.Remove(pressStartButton);
            base.OnLeave();
        }

        void UpdateTitleEntrance(GameTime gameTime)
        {
            // Pieces animate one at a time. Each gets 400 ms, then snaps exactly to dest and hands
            // over to the next.
            if(curItem < 4){
                items[curItem].TimeLeft -= (float) gameTime.ElapsedGameTime.TotalMilliseconds;
                if(items[curItem].TimeLeft <= 0)
                {
                    items[curItem].pos = items[curItem].dest;
                    curItem++;
                }else{
                    // Lerping from the current position with t = (400 - TimeLeft) / 400 gives an
                    // ease-out; at 200 ms, t is 0.5.
                    items[curItem].pos = Vector2.Lerp(items[curItem].pos, items[curItem].dest,
                        (StartScreen.TransitionTime - items[curItem].TimeLeft) / StartScreen.TransitionTime);
                }
            }else{
                // Reached on the frame after the fourth piece lands. It adds the Start prompt and
                // leaves TitleEntrance, so this branch runs once.
                game.Components.Add(
                    pressStartButton = new PulseButton(
                       game,
                       PulseButton.Button.Start,
                       PulseButton.StandardActions,
                       new Vector2(640, 500))
                );
                state = State.PressStart;
            }
        }

        public override void Update(GameTime gameTime)
        {
            switch (state)
            {
                case State.Begin:
                    // Four rows (y = -20 to -5, step 5) times 64 columns (x = 0 to 1260, step 20)
                    // spawn 256 particles just above the screen, once. The last argument is 2000 *
                    // 4 + 500 + 5 = 8505.
                    for(int y = -20; y < 0; y += 5)
                        for (int i = 0; i < 1280; i += 20)
                            particles.AddParticle(
                                new Vector2(i, y),
                                rnd.NextVector2(-10, 0, 180, 250),
                                rnd.NextVector2(0, 30, 20, 50),
                                gameTime,
                                2000 * 4 + 500 + 5);
                    state = State.TitleEntrance;
                    break;
                case State.TitleEntrance:
                    UpdateTitleEntrance(gameTime);
                    break;
                case State.PressStart:
                    if (DefaultInput.ButtonPressed(SimpleInput.KeyAction.Continue))
                    {
                        // The prompt is removed before MoveTo, so it is not left registered after
                        // the screen changes.
                        game.Components.Remove(pressStartButton);
                        Manager.MoveTo("MainMenu");
                    }
                    break;
            }
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Pieces that have not started yet are still drawn at their off-screen starting
            // positions.
            foreach (var item in items)
                spriteBatch.Draw(item.texture, item.pos, Color.White);
            base.Draw(spriteBatch);
        }

        enum State
        {
            Begin,
            TitleEntrance,
            PressStart
        }
        struct TextItem
        {
            public Vector2 dest, pos;
            public Texture2D texture;
            public float TimeLeft;
        }
    }
}
