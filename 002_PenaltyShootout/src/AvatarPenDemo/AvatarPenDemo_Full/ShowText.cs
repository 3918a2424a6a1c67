/*
 * Animates each mesh of a text model as a separate 3D letter. Each letter rises from below the
 * view, bobs around Y = 0, then flies upward and disappears. Initialize gives every mesh its own
 * lighting, camera and random motion, and stores that mesh's BasicEffect in a Letter record.
 * Update steps each letter's physics and its Enter, Wait, Exit and Dead states, and writes the
 * result into that effect's World matrix, which Draw then renders. Once every letter is Dead, the
 * component removes itself from Game.Components and disposes itself.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PenaltyShootout
{
    public class ShowText : DrawableGameComponent
    {
        const float LetterSpacing = 12.0f;  // 3d units

        private Model modelText;
        private int numLetters;
        /// <summary>
        /// Per-letter animation state. The effect field holds the mesh's own effect, so setting its
        /// World matrix moves the mesh that Draw renders.
        /// </summary>
        struct Letter
        {
            public Vector3 position;
            public Vector3 velocity;
            public Vector3 acceleration;
            public float rotationSpeed;
            public float rotation;
            public BasicEffect effect;
            public State state;
            public float exitTime;
        }

        private Letter[] letters;

        /// <summary>
        /// Milliseconds a letter stays in Wait after it first crosses Y = 0.
        /// </summary>
        const float LetterLifeTime = 2000.0f;      // 2 seconds

        enum State
        {
            Enter,
            Wait,
            Exit,
            Dead
        }

        private Random random = new Random();

        /// <summary>
        /// Upward acceleration in units per millisecond squared, because Update scales it by
        /// elapsed milliseconds.
        /// </summary>
        private const float InitialAcceleration = 0.00015f;

        public ShowText(Game game, Model model)
            :base(game)
        {
            this.modelText = model;
        }

        public override void Initialize()
        {
            float viewAspect = Game.GraphicsDevice.Viewport.Width / Game.GraphicsDevice.Viewport.Height;
            Matrix view = Matrix.CreateLookAt(
                new Vector3(0, 0, 135),
                Vector3.Zero, Vector3.Up);

            // Set fov closer for "TV" effect
            Matrix projection = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(25), viewAspect * 1.5f, 1, 250);

            // Each mesh in the model is treated as one letter, and letters[i] pairs with
            // Meshes[i].
            numLetters = modelText.Meshes.Count;
            letters = new Letter[numLetters];

            // To disperse the positioning of the letters
            int i;
            for (i = 0; i != numLetters; i++)
            {
                // Assumes the mesh's first effect is a BasicEffect.
                letters[i].effect = modelText.Meshes[i].Effects[0] as BasicEffect;

                letters[i].effect.AmbientLightColor = Game1.vAmbient;
                letters[i].effect.DirectionalLight0.DiffuseColor = new Vector3(0.9f, 0.7f, 0.9f);
                letters[i].effect.DirectionalLight0.Direction = Game1.vLightDirection;
                letters[i].effect.DirectionalLight0.SpecularColor = new Vector3(0.5f, 0.5f, 0.5f);

                letters[i].effect.DirectionalLight0.Enabled = true;
                letters[i].effect.LightingEnabled = true;
                letters[i].effect.PreferPerPixelLighting = true;
                letters[i].effect.View = view;
                letters[i].effect.Projection = projection;

                // Random spin between -0.005 and +0.005 radians per millisecond.
                letters[i].rotationSpeed = ((float)random.NextDouble() - 0.5f) / 100.0f;
                letters[i].velocity = Vector3.Zero;

                letters[i].acceleration = new Vector3(
                    0,
                    InitialAcceleration + (float)((random.NextDouble() - 0.5) * 0.00001),
                    0);

                // Letters are laid out 12 units apart, starting below the view at Y = -30. Index 2
                // sits at X = 0 and index 0 at X = -24.
                letters[i].position = new Vector3(((i - 2)) * LetterSpacing, -30, -10);

                letters[i].state = State.Enter;
                // Sets the starting World matrix so the first Draw already shows each letter at
                // its start position.
                letters[i].effect.World = Matrix.CreateRotationY(letters[i].rotation) * Matrix.CreateTranslation(letters[i].position);
            }

            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            float update = (float)(gameTime.ElapsedGameTime.TotalMilliseconds);
            float time = (float)(gameTime.TotalGameTime.TotalMilliseconds);

            int deadLetters = 0;

            int i;
            for (i = 0; i != numLetters; i++)
            {
                // Integrates rotation, velocity and position using elapsed milliseconds, so speed
                // does not depend on frame rate.
                letters[i].rotation += letters[i].rotationSpeed * update;
                letters[i].rotation = MathHelper.WrapAngle(letters[i].rotation);
                letters[i].velocity += letters[i].acceleration * update;
                letters[i].position += letters[i].velocity * update;

                switch (letters[i].state)
                {
                    case State.Enter:
                        // A letter enters Wait once it rises past Y = 0, and its exit deadline is
                        // set two seconds after that moment.
                        if (letters[i].position.Y > 0)
                        {
                            letters[i].state = State.Wait;
                            letters[i].exitTime = time + LetterLifeTime;
                        }
                        break;
                    case State.Wait:
                        // Flips and doubles the acceleration whenever it points away from Y = 0.
                        // This pulls the letter back and makes it bob. For example, 0.00015
                        // becomes -0.0003, then 0.0006, then -0.0012, which the clamp limits to
                        // -0.00075.
                        if (letters[i].position.Y > 0 && letters[i].acceleration.Y > 0)
                        {
                            letters[i].acceleration.Y *= -2.0f;
                        }
                        else if (letters[i].position.Y < 0 && letters[i].acceleration.Y < 0)
                        {
                            letters[i].acceleration.Y *= -2.0f;
                        }

                        letters[i].acceleration.Y = MathHelper.Clamp(letters[i].acceleration.Y, -0.00075f, 0.00075f);

                        if (letters[i].exitTime < time)
                        {
                            // On exit the acceleration is reset to a fresh upward value, and spin
                            // speeds up fivefold.
                            letters[i].acceleration = new Vector3(
                                0,
                                InitialAcceleration + (float)((random.NextDouble() - 0.5) * 0.000005),
                                0);

                            letters[i].rotationSpeed *= 5.0f;

                            letters[i].state = State.Exit;
                        }
                        break;
                    case State.Exit:
                        // Above Y = 30 the letter counts as gone; it is counted on the next
                        // Update.
                        if (letters[i].position.Y > 30)
                        {
                            letters[i].state = State.Dead;
                        }
                        break;
                    case State.Dead:
                        deadLetters++;
                        break;
                }
                letters[i].effect.World = Matrix.CreateRotationY(letters[i].rotation) * Matrix.CreateTranslation(letters[i].position);
            }

            // Only when every letter is Dead does the component remove itself, so Draw stops being
            // called.
            if (deadLetters == numLetters)
            {
                Game.Components.Remove(this);
                Dispose();
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Reset rendering states
            GraphicsDevice.BlendState = BlendState.Opaque;
            // Depth testing is off, so overlapping letters simply draw in mesh order.
            GraphicsDevice.DepthStencilState = DepthStencilState.None;

            foreach (ModelMesh mesh in modelText.Meshes)
            {
                mesh.Draw();
            }

            base.Draw(gameTime);
        }
    }
}
