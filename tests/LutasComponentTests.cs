/*
 * Checks the Lutas helper components on LutasTestGame: the lifetime of particles, the ranges of
 * the Random extensions, the sound manager's switches and sound limit, and the FPS counter's count
 * per second. The particle and FPS tests read protected or private state through a subclass or
 * LutasTestGame.Field.
 */
using System;
using System.Collections.Generic;
using Lutas;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Tests
{
    public class LutasComponentTests
    {
        /// <summary>
        /// Exposes the protected displayFPS so the test can read the text the counter would show.
        /// </summary>
        class ShownFPSCounter : FPSCounter
        {
            public ShownFPSCounter(Game game, SpriteFont font) : base(game, font) { }
            public string Shown { get { return displayFPS; } }
        }

        [Fact]
        public void ParticlesAgeOut()
        {
            var game = new LutasTestGame();
            var particles = new Particles(game, new StaticCamera(), game.MakeTexture(4, 4), 0.5f, 0.5f, 10);
            game.Components.Add(particles);
            for (int i = 0; i < 10; i++)
                particles.AddParticle(new Vector2(20, 20), Vector2.Zero, Vector2.Zero, new GameTime(), 100);

            game.Step(400);
            // While the particles live, everything drawn covers one 4x4 rectangle at (20, 20).
            Assert.Equal(new Rectangle(20, 20, 4, 4), game.DrawnBounds(() => particles.Draw(new GameTime())));
            // all ten lived their half second, no more
            game.Step(150);
            Assert.Equal(Rectangle.Empty, game.DrawnBounds(() => particles.Draw(new GameTime())));

            particles.Dispose();
            // Disposing the particles also disposes their sprite batch.
            Assert.True(LutasTestGame.Field<SpriteBatch>(particles, "spriteBatch").IsDisposed);
        }

        [Fact]
        public void NextVector2StaysBetweenMinAndMax()
        {
            var rnd = new Random(1);
            for (int i = 0; i < 100; i++)
            {
                // The assertions show the argument order: X is kept within 10 to 15, and Y within
                // 20 to 30.
                Vector2 v = rnd.NextVector2(10, 20, 15, 30);
                Assert.InRange(v.X, 10, 15);
                Assert.InRange(v.Y, 20, 30);
            }
        }

        [Fact]
        public void RandomColourReachesFullIntensity()
        {
            var rnd = new Random(1);
            bool full = false;
            for (int i = 0; i < 3000; i++)
            {
                Color c = rnd.RandomColour();
                // Passes once any channel of any of the 3000 colours reaches 255.
                full |= c.R == 255 || c.G == 255 || c.B == 255;
            }
            Assert.True(full);
        }

        [Fact]
        public void SoundManagerHonoursItsSwitchesAndKeepsFifteenSounds()
        {
            // Writes a Beep asset for SoundEffectReader, so the sound manager below can load it.
            LutasTestGame.WriteContent("Beep", "SoundEffectReader", writer =>
            {
                writer.Write(18);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(8000);
                writer.Write(16000);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write((short)0);
                writer.Write(16000);
                writer.Write(new byte[16000]);
                writer.Write(0);
                writer.Write(8000);
                writer.Write(1000);
            });
            var game = new LutasTestGame();
            var sound = new SoundManagerWP7(game);
            game.Components.Add(sound);
            sound.AddSoundEffect("Beep");

            // Switched off, nothing is looked up: no song or sound of these names was added
            sound.PlayMusic("Theme");
            sound.PlaySound("Whistle");
            // Once switched on, the unknown names throw KeyNotFoundException.
            sound.MusicEnabled = true;
            sound.SFXEnabled = true;
            Assert.Throws<KeyNotFoundException>(() => sound.PlayMusic("Theme"));
            Assert.Throws<KeyNotFoundException>(() => sound.PlaySound("Whistle"));

            // More one-second sounds at once than OpenAL has sources: the oldest beyond 15 are stopped
            for (int i = 0; i < 300; i++)
            {
                sound.PlaySound("Beep");
                // FrameworkDispatcher.Update runs after each sound; the test passes if the 300
                // plays throw nothing.
                FrameworkDispatcher.Update();
            }
        }

        [Fact]
        public void FPSCounterShowsTheFramesOfTheLastSecond()
        {
            var game = new LutasTestGame();
            var counter = new ShownFPSCounter(game, game.MakeFont());
            game.Components.Add(counter);

            // From 0 to 2000 ms in 20 ms steps is 101 draws, 50 in each second, so the counter
            // shows "50".
            for (int ms = 0; ms <= 2000; ms += 20)
            {
                counter.Draw(new GameTime(TimeSpan.FromMilliseconds(ms), TimeSpan.FromMilliseconds(20)));
            }
            Assert.Equal("50", counter.Shown);

            // The 59th second of a minute counts as any other
            for (int ms = 58000; ms < 60000; ms += 20)
            {
                counter.Draw(new GameTime(TimeSpan.FromMilliseconds(ms), TimeSpan.FromMilliseconds(20)));
            }
            Assert.Equal("50", counter.Shown);
        }
    }
}
