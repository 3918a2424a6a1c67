/*
 * Declares a class holding two Avatar fields, with a constructor, StartGame and Update(GameTime).
 * None of these methods read or assign those fields, so calling them has no effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using CustomAvatarAnimation;

namespace PenaltyShootout
{
    public class AvatarManager
    {
        Avatar AvatarP1;
        Avatar AvatarP2;

        public AvatarManager()
        {
             
        }

        public void StartGame()
        {
        }

        public void Update(GameTime gameTime)
        {
        }

    }
}
