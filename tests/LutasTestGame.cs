using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Lutas;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Tests
{
    // A bare Game that hosts Lutas components for one test; several run one after another in the test process.
    // It starts with RunOneFrame; components added after that are initialized on Add; Step runs one update at
    // a time the test chooses, so frame counts and times are exact. Its InputManager is switched off: the tests
    // set the keyboard and pad states themselves. Kept and never disposed: disposing a Game shuts MonoGame's sound
    // down for the whole process, and a collected Game's window is destroyed by its finalizer on another thread,
    // which breaks the process's X connection.
    class LutasTestGame : Game
    {
        public const string ContentFolder = "LutasContent";
        /// <summary>
        /// Holds every game created, so none is ever collected. See the note on the class.
        /// </summary>
        static List<Game> kept = new List<Game>();
        GameTime time = new GameTime();

        public LutasTestGame()
        {
            // The manager registers itself with the game's services when it is constructed, so it
            // needs no field.
            new GraphicsDeviceManager(this);
            Content.RootDirectory = ContentFolder;
            // Disabled so its own updates never overwrite the keyboard and pad states a test sets.
            Components.Add(new InputManager(this, InputManager.EnabledInput.Keyboard | InputManager.EnabledInput.Controller) { Enabled = false });
            // Creates the graphics device and runs Initialize once before any test step.
            RunOneFrame();
            kept.Add(this);
        }

        public void Step(int milliseconds = 16)
        {
            // Each step moves total time on by exactly the given amount. For example, two default
            // steps give a total of 32 ms and an elapsed time of 16 ms.
            time = new GameTime(time.TotalGameTime + TimeSpan.FromMilliseconds(milliseconds), TimeSpan.FromMilliseconds(milliseconds));
            Update(time);
        }

        public Texture2D MakeTexture(int width, int height)
        {
            var texture = new Texture2D(GraphicsDevice, width, height);
            // Row-major, with width × height pixels all set to white.
            var data = new Color[width * height];
            Array.Fill(data, Color.White);
            texture.SetData(data);
            return texture;
        }

        // A font whose letters are all 8x10 white blocks and whose space is 8 wide and blank.
        public SpriteFont MakeFont()
        {
            var bounds = new List<Rectangle>();
            var chars = new List<char>();
            var kerning = new List<Vector3>();
            for (char c = ' '; c <= 'z'; c++)
            {
                chars.Add(c);
                bounds.Add(c == ' ' ? Rectangle.Empty : new Rectangle(0, 0, 8, 10));
                // Left bearing 0, width 8, right bearing 0, so every character, including the
                // blank space, advances 8 pixels.
                kerning.Add(new Vector3(0, 8, 0));
            }
            return new SpriteFont(MakeTexture(8, 10), bounds, bounds, chars, 10, 0, kerning, null);
        }

        // Draws into a 200x100 target cleared to transparent black and returns the bounds of what was drawn.
        public Rectangle DrawnBounds(Action draw)
        {
            var target = new RenderTarget2D(GraphicsDevice, 200, 100);
            GraphicsDevice.SetRenderTarget(target);
            GraphicsDevice.Clear(Color.Transparent);
            draw();
            GraphicsDevice.SetRenderTarget(null);
            var pixels = new Color[200 * 100];
            target.GetData(pixels);
            target.Dispose();

            // Starting from the opposite edges means the first lit pixel sets all four bounds. If
            // no pixel is lit, right stays ≤ left and the result is Empty.
            int left = 200, top = 100, right = 0, bottom = 0;
            for (int i = 0; i < pixels.Length; i++)
            {
                // Only red is tested, so a drawing with no red in it counts as nothing.
                if (pixels[i].R > 0)
                {
                    // The index maps to x = i % 200 and y = i / 200. For example, i = 205 is pixel
                    // (5, 1).
                    left = Math.Min(left, i % 200);
                    top = Math.Min(top, i / 200);
                    right = Math.Max(right, i % 200 + 1);
                    bottom = Math.Max(bottom, i / 200 + 1);
                }
            }
            return right > left ? new Rectangle(left, top, right - left, bottom - top) : Rectangle.Empty;
        }

        // Writes an .xnb of one object (read by the given MonoGame reader) under the content folder.
        public static void WriteContent(string asset, string reader, Action<BinaryWriter> writeObject)
        {
            string path = Path.Combine(AppContext.BaseDirectory, ContentFolder, asset + ".xnb");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                // This is the XNB header: the magic letters plus a target letter, then format
                // version 5, flags 0 (uncompressed), and a placeholder size.
                writer.Write("XNBw"u8);
                writer.Write((byte)5);
                writer.Write((byte)0);
                writer.Write(0);
                // One type reader, named by a length-prefixed string, with reader version 0. After
                // it come zero shared resources.
                writer.Write((byte)1);
                writer.Write("Microsoft.Xna.Framework.Content." + reader);
                writer.Write(0);
                writer.Write((byte)0);
                // A 1-based reader index for the object. 0 would mean a null object.
                writer.Write((byte)1);
                writeObject(writer);
                // Offset 6 skips the 4 magic bytes plus the version and flags bytes, so the total
                // file size is written over the placeholder.
                writer.Seek(6, SeekOrigin.Begin);
                writer.Write((int)stream.Length);
                File.WriteAllBytes(path, stream.ToArray());
            }
        }

        // A field that a component keeps to itself, such as the graphics resources it should release
        public static T Field<T>(object owner, string name)
        {
            // Only fields declared on the owner's own runtime type are found. A private field
            // declared on a base class returns null from GetField, and this line then throws.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        // Presses or releases the real pointer's button (xdotool) at a point of the window. SDL reads the pointer
        // again after a warp, so the pointer is warped to the point after the button changes.
        public static void Pointer(string button, int x, int y)
        {
            // Waits for xdotool to exit, so the button change has happened before the warp.
            Process.Start("xdotool", button + " 1").WaitForExit();
            Mouse.SetPosition(x, y);
        }
    }
}
