/*
 * Polls the mouse once per game update and keeps snapshots of the current and previous frames, so
 * callers can read the position, held buttons and release edges. Update copies the current
 * snapshot into the previous one before reading Mouse.GetState. That order is what lets a release
 * show up for exactly one update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Lutas
{
    public class VirtualMouse : GameComponent
    {
        /// <summary>
        /// MouseData is a struct, so assigning CurrentFrame to PreviousFrame copies the values
        /// instead of sharing them.
        /// </summary>
        struct MouseData
        {
            public bool LeftMouseDown;
            public bool RightMouseDown;
            public float X;
            public float Y;
        }

        MouseData CurrentFrame = new MouseData();
        MouseData PreviousFrame = new MouseData();


        public VirtualMouse(Game game) : base(game)
        {
            EnableInput(true);
        }


        /// <summary>
        /// Coordinates are stored as float and truncated to int when read.
        /// </summary>
        public int X { get { return (int)CurrentFrame.X; } }
        public int Y { get { return (int)CurrentFrame.Y; } }

        /// <summary>
        /// Pressed means the button is held in the current frame, not that it was newly pressed.
        /// </summary>
        public bool LeftMousePressed { get { return CurrentFrame.LeftMouseDown; } }
        public bool RightMousePressed { get { return CurrentFrame.RightMouseDown; } }

        /// <summary>
        /// True only on the update where the button goes from down to up. For example, previous
        /// down and current up gives true, while down in both frames gives false.
        /// </summary>
        public bool LeftMouseReleased { get { return !CurrentFrame.LeftMouseDown && PreviousFrame.LeftMouseDown; } }
        public bool RightMouseReleased { get { return !CurrentFrame.RightMouseDown && PreviousFrame.RightMouseDown; } }





        protected override void OnEnabledChanged(object sender, EventArgs args)
        {
            EnableInput(Enabled);
            base.OnEnabledChanged(sender, args);
        }
        void EnableInput(bool enabled)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        public override void Update(GameTime gameTime)
        {
            PreviousFrame = CurrentFrame;

            MouseState state = Mouse.GetState();
            CurrentFrame.LeftMouseDown = state.LeftButton == ButtonState.Pressed;
            CurrentFrame.RightMouseDown = state.RightButton == ButtonState.Pressed;
            CurrentFrame.X = state.X;
            CurrentFrame.Y = state.Y;

            base.Update(gameTime);
        }
    }
}
