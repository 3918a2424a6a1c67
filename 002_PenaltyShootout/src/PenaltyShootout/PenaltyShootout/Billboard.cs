/*
 * Supplies the texture a billboard shows. While stopped, this texture is a render target that the
 * match draws its scoreboard into; on demand, it steps through a goal or miss image sequence at a
 * fixed frame period. LoadContent builds the per-animation frame lists and PlayAnimation starts a
 * sequence, loading its images the first time it is used. Update advances the frames, and Frame
 * returns the current image. SetMatch must be called before DrawScoreboard.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace PenaltyShootout
{
    public class Billboard : DrawableGameComponent
    {
        #region Static data

        /// <summary>
        /// About 33.3 ms per frame, which is roughly 30 frames per second.
        /// </summary>
        public const double FrameTimeMillis = 33.3333333333333333;
        public enum Animation { Stopped, Goal, Miss };
        #endregion 

        #region Object data

        Animation currentAnimation;
        double currentFrameTime = FrameTimeMillis;

        Dictionary<Animation, List<Texture2D>> dictAnims;
        RenderTarget2D scoreboard;

        SpriteBatch spriteBatch;
        SpriteFont font;

        /// <summary>
        /// +1 steps frames forward and -1 steps them backward; only the goal sequence reverses.
        /// </summary>
        int direction;
        int currentFrame;

        Match match;

        #endregion

        public void SetMatch( Match match)
        {
            this.match = match;
        }

        #region Initialization

        public Billboard(Game game) : base(game)
        {
            currentAnimation = Animation.Stopped;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            scoreboard = new RenderTarget2D(Game.GraphicsDevice, 256, 256);

            dictAnims = new Dictionary<Animation, List<Texture2D>>();

            dictAnims[Animation.Stopped] = new List<Texture2D>();

            Texture2D blackSquare = new Texture2D(Game.GraphicsDevice, 8, 8);
            Color[] data = new Color[64];
            for(int i=0; i<64; ++i) data[i] = Color.Black;
            blackSquare.SetData(data);

            // The Stopped list's only entry is the scoreboard render target, so Frame returns the
            // live scoreboard while stopped at frame 0.
            dictAnims[Animation.Stopped].Add( scoreboard);

            dictAnims[Animation.Goal] = new List<Texture2D>();
            dictAnims[Animation.Miss] = new List<Texture2D>();

            font = Game.Content.Load<SpriteFont>("Group");

        	base.LoadContent();
        }
        #endregion
        
        public void PlayAnimation( Animation anim)
        {
            currentAnimation = anim;
            currentFrame = 0;
            currentFrameTime = FrameTimeMillis;
            direction = 1;

            // Images load only when the list is still empty, so each sequence's 91 textures load
            // once, synchronously, on first play. These are indices 0 to 90, with names
            // zero-padded to four digits, such as GoalAnim0007.
            if( dictAnims[anim].Count == 0)
            {
                switch(anim)
                {
                    case Animation.Stopped:
                        break;
                    case Animation.Goal:
                        for(int i=0; i<=90; ++i)
                        {
                            dictAnims[Animation.Goal].Add(
                                Game.Content.Load<Texture2D>(
                                    string.Format( @"Animations\Goal\GoalAnim{0:0000}", i) ) );
                        }
                        break;
                    case Animation.Miss:
                        for(int i=0; i<=90; ++i)
                        {
                            dictAnims[Animation.Miss].Add(
                                Game.Content.Load<Texture2D>(
                                    string.Format( @"Animations\Miss\MissAnim{0:0000}", i) ) );
                        }
                        break;
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            if( currentAnimation != Animation.Stopped)
            {
                // Update advances at most one frame per call, even if more than one period has
                // elapsed.
                currentFrameTime -= gameTime.ElapsedGameTime.TotalMilliseconds;

                if(currentFrameTime <= 0)
                {
                    currentFrame += direction;
                    // The goal sequence ping-pongs. Stepping from frame 90 to 91 equals Count, so
                    // direction flips and the frame becomes 89. It then counts down to 0, and the
                    // step to -1 stops it. The miss sequence stops after its last frame.
                    if( currentFrame == dictAnims[currentAnimation].Count)
                    {
                        if( currentAnimation == Animation.Goal)
                        {
                            direction = -1;
                            currentFrame-=2;

                        }
                        else
                        {
                            PlayAnimation(Animation.Stopped);
                        }
                    }else if(currentFrame < 0)
                    {
                        PlayAnimation(Animation.Stopped);
                    }

                    // The leftover time, which is zero or negative, is carried into the next
                    // period so timing error does not build up. For example, 40 ms elapsed against
                    // 33.3 ms remaining leaves -6.7, so the next frame is due in 26.7 ms.
                    currentFrameTime = FrameTimeMillis + currentFrameTime;
                }
            }

            base.Update(gameTime);
        }

        public void DrawScoreboard(GameTime gameTime)
        {
            Game.GraphicsDevice.SetRenderTarget(scoreboard);
            // Clearing wipes the previous scoreboard before the match redraws it. Setting the
            // render target to null afterwards sends drawing back to the back buffer.
            Game.GraphicsDevice.Clear(Color.Black);

            match.DrawScoreboard(gameTime);

            Game.GraphicsDevice.SetRenderTarget(null);
        }

        public Texture2D Frame
        {
            // Needs LoadContent to have run. The index stays in range because Update switches to
            // Stopped, which resets the frame to 0, before an out-of-range frame can remain.
            get{ return dictAnims[currentAnimation][currentFrame];}
        }

    }
}
