/*
 * Holds a list of UI elements and drives them with one virtual mouse. Each Update passes the mouse
 * to the enabled elements, and each Draw renders the visible ones in one sprite batch, both in
 * ascending DrawOrder.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lutas.GUI
{
    public class UIElementManager : DrawableGameComponent
	{
		List<UIElement> uiElements;
		SpriteBatch spriteBatch;
		public VirtualMouse Mouse;
		/// <summary>
		/// True only when this manager built the mouse, so Dispose removes and disposes only a
		/// mouse it owns.
		/// </summary>
		bool createdMouse;

		public UIElementManager(Game game) : this(game, new VirtualMouse(game))
		{
			createdMouse = true;

			DrawOrder = ZOrder.HUD;
		}

		public UIElementManager(Game game, VirtualMouse mouse) : base(game)
		{
			// The mouse has to be a game component to get its own updates; a shared mouse is added
			// only once.
			if (!game.Components.Contains(mouse))
			{
				game.Components.Add(mouse);
			}

			

			Mouse = mouse;
			uiElements = new List<UIElement>();
		}

		protected override void Dispose(bool disposing)
		{
			if (createdMouse)
			{
				Game.Components.Remove(Mouse);
				Mouse.Dispose();
			}
			// The batch is created in LoadContent, which must have run first.
			spriteBatch.Dispose();

			base.Dispose(disposing);
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		protected override void LoadContent()
		{
			spriteBatch = new SpriteBatch(Game.GraphicsDevice);

			base.LoadContent();
		}

		public void Add(UIElement element)
		{
			uiElements.Add(element);
		}

		public void Remove(UIElement element)
		{
			uiElements.Remove(element);
		}


		public void Reset()
		{
			uiElements.Clear();
		}

		public override void Update(GameTime gameTime)
		{
			// Lower DrawOrder values update first; equal values keep insertion order, because
			// OrderBy is stable.
			var elementsToUpdate = uiElements.Where(i => i.Enabled).OrderBy(i => i.DrawOrder);
			foreach (var element in elementsToUpdate)
			{
				element.Update(gameTime, Mouse);
			}

			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{

			var elementsToDraw = uiElements.Where(i => i.Visible).OrderBy(i => i.DrawOrder);

			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
			foreach (var element in elementsToDraw)
			{
				element.Draw(gameTime, spriteBatch);
			}
			spriteBatch.End();

			base.Draw(gameTime);
		}



	}
}
