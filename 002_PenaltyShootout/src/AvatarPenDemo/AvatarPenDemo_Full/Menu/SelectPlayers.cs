/*
 * A team-selection screen where each controller's icon is pushed left or right to claim the home
 * or away side of the match fetched from the screen manager. OnResume reads "Match", clears both
 * teams' AssignedController, marks every controller unassigned and places the icons, then adds a
 * continue button and two flags as game components, which OnLeave removes again. Update turns each
 * controller's presses into writes to match.Home/Away.AssignedController, keeping the local
 * controllers array in step, and eases every icon toward its destination. Pressing A on the
 * default input while ValidToContinue holds sets Finished, unless both sides are taken in trial
 * mode, which opens an upgrade prompt instead. Draw ends the incoming sprite batch to render the
 * 3D flags, then begins a new one for the icons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Lutas.GUI;
using Tournament;

namespace PenaltyShootout.Menu
{
    public class SelectPlayers : Lutas.GUI.Screen
    {
        /// <summary>
        /// Sizes both the controllers and controllerImage arrays, so index i in either refers to
        /// the same physical controller and to Game1.Input[i].
        /// </summary>
        public const int numControllers = Lutas.InputManager.NumControllers;

        enum TeamAssignment
        {
            Unassigned,
            Home,
            Away
        }

        /// <summary>
        /// The icon state for one controller: pos is where it is drawn this frame, dest is where it
        /// is easing toward, and assignment says whether its index is currently stored in a team's
        /// AssignedController.
        /// </summary>
        struct Controller
        {
            public TeamAssignment assignment;
            public Vector2 pos;
            public Vector2 dest;
        }

        // Texture size on screen
        const int ControllerTexWidth = 153;

        // Top left locations
        const int ControllerHomeLocation = 200;
        /// <summary>
        /// X columns for icons: home at 200 on the left, away at 927 on the right, and unassigned
        /// at 564 between them.
        /// </summary>
        const int ControllerAwayLocation = 927;
        const int ControllerUnassignedLocation = 564;

        /// <summary>
        /// Shared Y for any icon that has claimed a side, whether home or away.
        /// </summary>
        const int ControllerSelectedHeight = 450;

        /// <summary>
        /// Y of controller 0 in the unassigned column; each following index sits 100 lower, so
        /// controller 2 is at 400.
        /// </summary>
        const int ControllerOneStartHeight = 200;

        Game game;

        Texture2D[] texOutline = new Texture2D[2];

        Texture2D[] texTeamPanel = new Texture2D[2];

        Rectangle[] teamPanelLocation = new Rectangle[2];

        SpriteFont font;

        Tournament.Match match;

        AnimatedFlag flag1;
        AnimatedFlag flag2;

        GameMessageBox msgbox;

        Texture2D texTitle;

        /// <summary>
        /// An array of structs, so the code always writes through controllers[i].field to change
        /// the stored element rather than a copy.
        /// </summary>
        Controller[] controllers = new Controller[numControllers];

        Texture2D[] controllerImage = new Texture2D[numControllers];

        Texture2D texControllerArrows;

        Camera camera;

        PulseButton buttonContinue;

        Pulse pulse;

        public bool Finished { get; private set; }

        public Tournament.Match Match
        {
            get { return match; }
        }

        public SelectPlayers(Game game)
            : base("SelectPlayers")
        {
            this.game = game;
        }

        public override bool AcceptDefaultBackButton
        {
            get { return true; }
        }

        public override void LoadContent(ContentManager content)
        {
            font = content.Load<SpriteFont>("Title");

            // The camera is registered as a component and passed to the flags' Draw; it is added
            // here at load, not per visit, so OnLeave does not remove it.
            game.Components.Add(camera = new Camera(game));
            camera.Initialize();
            camera.MoveCamera(new Vector3(0.62f, 2.0f, -32.0f), 0.0f, 0.05f);

            texOutline[0] = content.Load<Texture2D>(@"Menu\SelectTeam\TeamSelectHighlightBox1");
            texOutline[1] = content.Load<Texture2D>(@"Menu\SelectTeam\TeamSelectHighlightBox2");

            texTeamPanel[0] = content.Load<Texture2D>(@"Menu\SelectTeam\Team1Panel");
            texTeamPanel[1] = content.Load<Texture2D>(@"Menu\SelectTeam\Team2Panel");

            // These rectangles serve both as the panel draw areas and as the bounds for centring
            // each team name in Draw.
            teamPanelLocation[0] = new Rectangle(280, 130, texTeamPanel[0].Width, texTeamPanel[0].Height);
            teamPanelLocation[1] = new Rectangle(690, 130, texTeamPanel[1].Width, texTeamPanel[1].Height);

            texTitle = content.Load<Texture2D>(@"Menu\SelectTeam\ChooseYourSide");

            controllerImage[0] = content.Load<Texture2D>(@"Menu\SelectTeam\ControllerIcon1");
            controllerImage[1] = content.Load<Texture2D>(@"Menu\SelectTeam\ControllerIcon2");
            controllerImage[2] = content.Load<Texture2D>(@"Menu\SelectTeam\ControllerIcon3");
            controllerImage[3] = content.Load<Texture2D>(@"Menu\SelectTeam\ControllerIcon4");

            texControllerArrows = content.Load<Texture2D>(@"Menu\SelectTeam\ControllerIconArrows");

            base.LoadContent(content);
        }

        /// <summary>
        /// Rebuilds icon placement from the teams' AssignedController values, where -1 means no
        /// controller. Both pos and dest are set, so icons appear in place with no animation. When
        /// called from OnResume, both values were just set to -1, so every icon lands in the
        /// unassigned column.
        /// </summary>
        private void SetupControllerAssignment()
        {
            // Setup positions
            if (match.Home.AssignedController != -1)
            {
                controllers[match.Home.AssignedController].assignment = TeamAssignment.Home;
            }

            if (match.Away.AssignedController != -1)
            {
                controllers[match.Away.AssignedController].assignment = TeamAssignment.Away;
            }

            for (int i = 0; i < numControllers; i++)
            {
                switch (controllers[i].assignment)
                {
                    case TeamAssignment.Unassigned:
                        // Set unassigned locations
                        controllers[i].dest = controllers[i].pos =
                            new Vector2(ControllerUnassignedLocation,
                                ControllerOneStartHeight + i * 100);
                        break;
                    case TeamAssignment.Home:
                        controllers[i].dest = controllers[i].pos =
                            new Vector2(ControllerHomeLocation, ControllerSelectedHeight);
                        break;
                    case TeamAssignment.Away:
                        controllers[i].dest = controllers[i].pos =
                            new Vector2(ControllerAwayLocation, ControllerSelectedHeight);
                        break;
                }
            }
        }

        /// <summary>
        /// Runs each time the screen is shown, so any earlier choice of controllers is discarded
        /// and selection starts over.
        /// </summary>
        public override void OnResume()
        {
            Finished = false;

            // Get reference to match
            match = Manager.GetData<Tournament.Match>("Match");

            // Wipe the controller assignment
            match.Home.AssignedController = -1;
            match.Away.AssignedController = -1;

            for (int i = 0; i < numControllers; i++)
            {
                controllers[i].assignment = TeamAssignment.Unassigned;
            }

            SetupControllerAssignment();

            // Added to the game's components on every resume; OnLeave removes it along with both
            // flags so they do not pile up across visits.
            game.Components.Add(buttonContinue = new PulseButton(game, PulseButton.Button.A, PulseButton.StandardActions,
                 new Vector2(960, 600)));
            game.Components.Add(flag1 = new AnimatedFlag(game));
            game.Components.Add(flag2 = new AnimatedFlag(game));
            flag1.Initialize();
            flag2.Initialize();

            // Setup the flags
            flag1.Texture = match.Home.FlagTexture;
            flag2.Texture = match.Away.FlagTexture;

            flag1.World = Matrix.CreateTranslation(new Vector3(-4.2f, 2.7f, -47.0f));
            flag2.World = Matrix.CreateTranslation(new Vector3(6.0f, 2.7f, -47.0f));

            flag1.Shadow = true;
            flag2.Shadow = true;

            // With both assignments just cleared, this is false, except in a tournament match
            // where neither team is player controlled.
            buttonContinue.Enabled = ValidToContinue();

            // Set up pulsing for controller icon
            pulse = new Pulse(1.0f);
            pulse.AddAction(Pulse.ActionType.SmoothStep, 200.0f, 1.0f);
            pulse.AddAction(Pulse.ActionType.SmoothStep, 200.0f, 1.1f);
            pulse.AddAction(Pulse.ActionType.Loop, 1.0f, 1.0f);

            base.OnResume();
        }

        /// <summary>
        /// Takes out only the components OnResume added; the camera from LoadContent stays
        /// registered.
        /// </summary>
        public override void OnLeave()
        {
            Finished = false;

            game.Components.Remove(buttonContinue);
            game.Components.Remove(flag1);
            game.Components.Remove(flag2);

            base.OnLeave();
        }

        /// <summary>
        /// In a tournament, every player-controlled team must hold a controller; otherwise at least
        /// one team must. Example: a non-tournament match with only home claimed returns true,
        /// while a tournament with an unclaimed player-controlled away team returns false.
        /// </summary>
        private bool ValidToContinue()
        {
            // If tournment we need to check the party and team
            if (match.Tournament)
            {
                if (match.Home.PlayerControlled &&
                    match.Home.AssignedController == -1)
                {
                    return false;
                }

                if (match.Away.PlayerControlled &&
                    match.Away.AssignedController == -1)
                {
                    return false;
                }
            }
            else
            {
                // Otherwise we just need to check that one of the teams is assigned a controller
                if (match.Home.AssignedController == -1 && match.Away.AssignedController == -1)
                {
                    return false;
                }
            }

            return true;
        }

        public override void Update(GameTime gameTime)
        {
            // See if the players are assigning controllers
            for (int i = 0; i < numControllers; i++)
            {
                switch(controllers[i].assignment)
                {
                    case TeamAssignment.Unassigned:
                        // Left claims home only if home is player controlled and still free, so a
                        // second controller cannot take a side that is already held.
                        if (Game1.Input[i].ButtonPressed(Lutas.SimpleInput.KeyAction.Left) &&
                            match.Home.PlayerControlled && match.Home.AssignedController == -1)
                        {
                            match.Home.AssignedController = i;
                            controllers[i].dest = new Vector2( ControllerHomeLocation, ControllerSelectedHeight );
                            controllers[i].assignment = TeamAssignment.Home;
                            buttonContinue.Enabled = ValidToContinue();
                            SoundManager.instance.PlaySound("MenuSwoosh");
                        }

                        if (Game1.Input[i].ButtonPressed(Lutas.SimpleInput.KeyAction.Right) &&
                            match.Away.PlayerControlled && match.Away.AssignedController == -1)
                        {
                            match.Away.AssignedController = i;
                            controllers[i].dest = new Vector2( ControllerAwayLocation, ControllerSelectedHeight );
                            controllers[i].assignment = TeamAssignment.Away;
                            buttonContinue.Enabled = ValidToContinue();
                            SoundManager.instance.PlaySound("MenuSwoosh");
                        }
                        break;
                    case TeamAssignment.Home:
                        // A home icon returns to the centre by pushing right. Its unassigned slot
                        // is recomputed from its index, so it goes back to its own row.
                        if (Game1.Input[i].ButtonPressed(Lutas.SimpleInput.KeyAction.Right))
                        {
                            match.Home.AssignedController = -1;
                            controllers[i].dest =
                            new Vector2(ControllerUnassignedLocation,
                                ControllerOneStartHeight + i * 100);
                            controllers[i].assignment = TeamAssignment.Unassigned;
                            buttonContinue.Enabled = ValidToContinue();
                            SoundManager.instance.PlaySound("MenuSwoosh");
                        }
                        break;
                    case TeamAssignment.Away:
                        // The mirror case: an away icon returns to the centre by pushing left.
                        if (Game1.Input[i].ButtonPressed(Lutas.SimpleInput.KeyAction.Left))
                        {
                            match.Away.AssignedController = -1;
                            controllers[i].dest =
                               new Vector2(ControllerUnassignedLocation,
                                   ControllerOneStartHeight + i * 100);
                            controllers[i].assignment = TeamAssignment.Unassigned;
                            buttonContinue.Enabled = ValidToContinue();
                            SoundManager.instance.PlaySound("MenuSwoosh");
                        }
                        break;
                }

                // Because pos is fed back in every frame, the icon closes part of the remaining
                // gap each time and slows as it nears dest. At about 16.7 ms per frame, the amount
                // is roughly 0.167.
                controllers[i].pos = Vector2.SmoothStep(controllers[i].pos, controllers[i].dest, 0.01f * (float)gameTime.ElapsedGameTime.TotalMilliseconds);
            }

            // Confirm details
            if (ValidToContinue() && DefaultInput.ButtonPressed(Lutas.SimpleInput.KeyAction.A))
            {
                SoundManager.instance.PlaySound("MenuConfirm");

                // If trial mode prompt to purchase the full game for multiplayer
                if (match.Home.AssignedController != -1 && match.Away.AssignedController != -1 &&
                    Guide.IsTrialMode)
                {
                    // Prompt upgrade
                    if (!game.Components.Contains(msgbox))
                    {
                        game.Components.Add(msgbox = new GameMessageBox(game, GameMessageBox.MessageBoxTitle.Multiplayer,
                            DefaultInput, "You can play multiplayer in the full game! Would you like to upgrade to this now to unlock all features?",
                            true, true));
                    }
                }
                else
                {
                    Finished = true;
                }
            }

            pulse.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);

            base.Update(gameTime);
        }

        /// <summary>
        /// Expects the caller to have begun the sprite batch. It is ended so the flags can draw in
        /// 3D with clockwise culling, then begun again for the icons, and the culling mode is set
        /// back before base.Draw.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            // The title of the page
            spriteBatch.Draw(texTitle, new Vector2(370.0f, 50.0f), Color.White);

            // Team panels
            spriteBatch.Draw(texTeamPanel[0], teamPanelLocation[0], Color.White);
            spriteBatch.Draw(texTeamPanel[1], teamPanelLocation[1], Color.White);

            for (int i = 0; i < 2; i++)
            {
                // Index 0 is the home name and index 1 the away name, each centred inside its own
                // panel rectangle.
                TextDrawer.DrawShadowedText(spriteBatch, font,
                    i == 0 ? match.Home.Name : match.Away.Name, teamPanelLocation[i],
                    TextHorizontalAlignment.Center, TextVerticalAlignment.Center,
                    Color.White, Game1.TextShadowDistance, Game1.TextShadowColour);
            }

            spriteBatch.End();
            game.GraphicsDevice.RasterizerState = RasterizerState.CullClockwise;
            flag1.Draw(camera);
            flag2.Draw(camera);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            for (int i = 0; i < numControllers; i++)
            {
                spriteBatch.Draw(controllerImage[i], new Rectangle((int)controllers[i].pos.X, (int)controllers[i].pos.Y,
                    150, 83), Color.White);

                if (controllers[i].assignment == TeamAssignment.Unassigned)
                {
                    // The origin (75, 42) is placed at pos + (75, 42), which is about the centre
                    // of the 150x83 icon, so scaling by pulse.Current grows the arrows around that
                    // centre.
                    spriteBatch.Draw(texControllerArrows, 
                        new Vector2(controllers[i].pos.X + 75, controllers[i].pos.Y + 42), null,
                        Color.White, 0.0f, new Vector2(75, 42), pulse.Current, SpriteEffects.None, 1.0f);
                }
            }

            game.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

            base.Draw(spriteBatch);
        }
    }
}
