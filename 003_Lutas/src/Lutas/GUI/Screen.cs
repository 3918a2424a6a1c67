/*
 * Base class for a GUI screen. Every lifecycle hook is an empty virtual method, so a subclass
 * overrides only the steps it needs. Manager and DefaultInput can be set only by code in this
 * assembly.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Lutas.GUI
{
    public class Screen : IDisposable
    {
        public GUIManager Manager { get; internal set; }
        public SimpleInput DefaultInput { get; internal set; }
        public string Name { get; private set; }
        /// <summary>
        /// Returns true unless a subclass overrides it.
        /// </summary>
        public virtual bool AcceptDefaultBackButton
        {
            get { return true; }
        }

        public Screen(string name)
        {
            Name = name;
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnLeave()
        {
        }

        public virtual void LoadContent(ContentManager content)
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
        }

        public virtual void Dispose()
        {

        }
    }
}
