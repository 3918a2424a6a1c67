using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Fireworks
{
    /// <summary>
    /// This game component creates simulated firework effect using the moved pixels on the texture as a pixel buffer.
    /// This pixels move at different velocities giving the impression of random shapes.
    /// </summary>
    public class Fireworks : DrawableGameComponent
    {
        #region Constants
        /// <summary>
        /// The fireworks work in a 64×64 pixel buffer. Fuses launch from row 59 (64 − 5).
        /// </summary>
        private const UInt32 m_nAppX = 64;
        private const UInt32 m_nAppY = 64;
        private const UInt32 m_nAppYOffGround = (m_nAppY - 5);
        private const UInt32 m_centerX = (m_nAppX>>1);
        private const UInt32 m_centerY = (m_nAppY>>1);

        /// <summary>
        /// 4096 = 64 × 64. This is the size of pix0, and it must match the texture and render
        /// target so SetData and GetData move whole frames.
        /// </summary>
        private const UInt32 pixls = 4096;
        private const UInt32 pixls2 = (m_nAppX * (m_nAppY - 2));

        /// <summary>
        /// This is the shared particle pool. With bit_max at 200 per firework, at most 10 fireworks
        /// can be alive at once.
        /// </summary>
        private const int particles = 2000;
        private const int numTex = 2;
        #endregion

        #region Variables
        /// <summary>
        /// /Render target and effect for displaying fireworks.
        /// </summary>
        private RenderTarget2D renderTarget;
        private Effect fadeEffect;

        /// <summary>
        /// particle fighting stuff!
        /// </summary>
        // one dimensional array
        private double[] particle_px;
        private double[] particle_py;
        private double[] particle_velocityX;
        private double[] particle_velocityY;

        /// <summary>
        /// stores curren position, luminosity direction and colour for render to texture.
        /// </summary>
        private UInt32[] bit_sx;   
        /// <summary>
        /// bit_f holds the state of each slot: 0 free, 2 fuse rising, 1 exploded.
        /// </summary>
        private UInt32[] bit_sy;
        private UInt32[] bit_l;
        private UInt32[] bit_f;
        private UInt32[] bit_p;
        private UInt32[] bit_c;

        /// <summary>
        /// tow textures to use each frame, flip flopping between frame texturea nd tex[curTex]
        /// </summary>
        private Texture2D[] tex;
        private int curTex;

        /// <summary>
        /// pixel buffer to store particle movement
        /// </summary>
        private UInt32[] pix0;

        /// <summary>
        /// draws from render target to current graphics device.
        /// </summary>
        private SpriteBatch spriteBatch;
        #endregion


        /// <summary>
        /// Return current fireweork tectrue 
        /// </summary>
        /// <returns></returns>
        public Texture2D GetTexture()
        {
            return tex[curTex];
        }

        UInt32 bit_max = 200;
        Random rand = new Random();

        /// <summary>
        /// Constructor to initialize objects
        /// </summary>
        /// <param name="game">parent game</param>
        /// <param name="fade">effect to fade the fireworks with</param>
        public Fireworks(Game game, Effect fade)
            : base(game)
        {
            fadeEffect = fade;
        }

        /// <summary>
        /// Initialize particle pixel data for positioning and moving.
        /// </summary>
        public override void Initialize()
        {
            //particle fighting stuff!
            // one dimensional array
            particle_px = new double[particles];
            particle_py = new double[particles];
            particle_velocityX = new double[particles];
            particle_velocityY = new double[particles];

            bit_sx = new UInt32[particles];
            bit_sy = new UInt32[particles];
            bit_l = new UInt32[particles];
            bit_f = new UInt32[particles];
            bit_p = new UInt32[particles];
            bit_c = new UInt32[particles];

            base.Initialize();
        }

        /// <summary>
        /// base firework, split from Add methods to avoid 
        /// </summary>
        /// <param name="x">x position from the centre of the firework in pixles</param>
        /// <param name="y">y postion from th ecentre of the firework in pixels</param>
        /// <param name="color">colour of the firework</param>
        private void AddFireworkInternal(int x, int y, uint color)
        {
            // Only free slots are reused. If fewer than bit_max are free, the firework gets fewer
            // particles, and with none free nothing is added.
            UInt32 n = 0;

            for (int i = 0; i < particles; i++)
            {
                if (bit_f[i] == 0)
                {
                    particle_px[i] = x;
                    particle_py[i] = y;

                    // The angle covers about a full circle (0 to 6.28 rad), and the speed is below
                    // 1 pixel per frame.
                    double a = rand.NextDouble() * 6.28;
                    double v = rand.NextDouble();
                    particle_velocityX[i] = Math.Sin(a) * v;
                    particle_velocityY[i] = Math.Cos(a) * v;
                    // Lifetime is 100 to 199 frames.
                    bit_l[i] = (UInt32)(rand.NextDouble() * 100) + 100;
                    // bit_p is 0, 1 or 2. The value 0 makes the particle flicker white, so about a
                    // third of them flicker.
                    bit_p[i] = (UInt32)(rand.NextDouble() * 3);
                    bit_c[i] = color;
                    // The fuse climbs column x from row 59 towards row y.
                    bit_sx[i] = (UInt32)x;
                    bit_sy[i] = m_nAppYOffGround;
                    bit_f[i] = 2;   // go!
                    n++;
                    if(n == bit_max)
                        break;
                }
            }
        }

        /// <summary>
        /// Put new fireworks at x and y position.
        /// </summary>
        /// <param name="x">x position from the centre of the firework in pixles</param>
        /// <param name="y">y postion from th ecentre of the firework in pixels</param>
        public void AddFirework(int x, int y)
        {
            UInt32 red = (UInt32)(rand.NextDouble() * 256);
            UInt32 green = (UInt32)(rand.NextDouble() * 256);
            UInt32 blue = (UInt32)(rand.NextDouble() * 256);
            // Alpha is forced to 0xFF in the top byte. Bytes 0x12, 0x34 and 0x56 give 0xFF123456.
            uint col = (red << 16) | (green << 8) | blue | 0xff000000;

            AddFireworkInternal(x, y, col);
        }

        /// <summary>
        /// Put new fireworks at random x and y position.
        /// </summary>
        public void AddFirework()
        {
            // Both coordinates are drawn from 0..63.
            AddFirework(rand.Next(0, (int)m_nAppX), rand.Next(0, (int)m_nAppX));
        }

        /// <summary>
        /// Put new fireworks at x and y position with the given color.
        /// </summary>
        /// <param name="color">The colour to make the firework.</param>
        public void AddFirework(int x, int y, Color color)
        {
            // Color.PackedValue uses the same 32-bit layout as the pixel buffer.
            AddFireworkInternal(x, y, color.PackedValue);
        }
        
        /// <summary>
        /// Create the textures, the render target and the pixel buffer.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
		    tex = new Texture2D[numTex];
		
		    for (int i=0; i < numTex; i++)
		    {
			    tex[i] = new Texture2D(GraphicsDevice, (int)m_nAppX, (int)(m_nAppY ));
		    }

            // The render target is the same size as the textures, so GetData fills exactly the
            // 4096 entries of pix0.
            renderTarget = new RenderTarget2D(GraphicsDevice, (int)m_nAppX, (int)m_nAppY,
                                              false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            pix0 = new UInt32[pixls];
            for (long i = 0; i < pixls; i++)
            {
                pix0[i] = Color.Black.PackedValue;
            }

            base.LoadContent();
            
        }
        
        /// <summary>
        /// Update the game component
        /// </summary>
        /// <param name="gameTime">frame rate timing</param>
        public override void Update(GameTime gameTime)
        {
                        
            base.Update(gameTime);
        }

        /// <summary>
        /// Method to set individaul pixels on the pixel buffer.
        /// </summary>
        /// <param name="i">x postion</param>
        /// <param name="j">y postion</param>
        /// <param name="k">pixel colour</param>
        private void bit_set(uint i, uint j, uint k)
        {
            // The buffer is row-major, so (3,2) maps to 3 + 2 × 64 = 131. Only the linear index is
            // checked: an x past 63 lands on the next row, and indices from 4096 up are dropped.
            uint im = (i + j * m_nAppX);

            if (im < pix0.Length)
                pix0[im] = k;
        }

        /// <summary>
        /// move the particles and test for active sates.
        /// </summary>
        private void RenderParticles()
        {
	        // render the particles
	        // move each particle around the screen
	        int i;
	
	        for (i=0; i<particles; i++)
	        {
		        // is it active?
		        switch (bit_f[i])
                {
                    //move
                    case 1:
			        // particle is ACTIVE (moving)
			        // update velocity (gravity)
			        particle_velocityY[i] += rand.NextDouble()/50; // add a little bit of gravity to the system	
			        // update position
			        particle_px[i] += particle_velocityX[i];
			        particle_py[i] += particle_velocityY[i];

			        // decrement lifetime
			        bit_l[i]--;	// count down to when the particle expires

			        // still visible on screen?
			        if ((bit_l[i] == 0)
			        || (particle_px[i] < 0.0)
			        || (particle_py[i] < 0.0)
			        || (particle_px[i] > m_nAppX)
			        ||  (particle_py[i] > m_nAppX-3))
			        {
				        // no longer visible 
				        bit_c[i] = 0xff000000; 
				        bit_f[i] = 0;	// not alive
			        }				
			        else
			        {	// still visible
		   		        // Flickering particles skip drawing on about half of the frames.
		   		        if (bit_p[i] == 0)
		   		        {
					        // flick on and off
					        // toogle switch
					        // if the bit is zero, don't draw it
					        if ((uint)(rand.NextDouble()*2) == 0)
						    continue;
					
					        // otherwise draw the particle in white
					        bit_set((UInt32) (particle_px[i]), (UInt32) (particle_py[i]), 0xffffffff);
					
					        // thats us done with this pixel
					        continue;
				        }
				        else
				        {
					        // not a random bit - write the correct colour into texture
                            bit_set((UInt32)(particle_px[i]), (UInt32)(particle_py[i]), bit_c[i]);
				        }
			        }
		        break;
		
		        case 2:
			        // particle is BURNING FUSE
			        // update position
			        bit_sy[i] = bit_sy[i] > 5 ? bit_sy[i] - 5 : 0;

			        // has it reached maximum altitude?
			        if (bit_sy[i] <= particle_py[i])
				        // yup - explode.
				        bit_f[i] = 1;	// now active (1 means exploded)
			        else
                        if ((int)(rand.NextDouble() * 20) == 0)
                        {
					        // otherwise bung a few more pixels up the screen
                            UInt32 dx = (UInt32)(rand.NextDouble() * 2);
                            UInt32 dy = (UInt32)(rand.NextDouble() * 5);
                            bit_set(bit_sx[i] + dx, bit_sy[i] + dy, 0xffffffff);
				        }
		        break;
		        }
	        } // loop	
        }

        /// <summary>
        /// Prepare the current firework frame using last pixel buffer for output. Done to avoid problem with interleaved screen and texture locks / textures.
        /// </summary>
        public void DrawPreProcess()
        {            
            // Each frame, pix0 is uploaded, drawn through the fade effect into the render target
            // and read back. Pixels therefore fade frame by frame and leave trails. Particles
            // written later in Draw are picked up on the next call.
            tex[curTex].SetData<uint>(pix0);
            GraphicsDevice.SetRenderTarget(renderTarget);
            GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            // Begin the effect.
            fadeEffect.CurrentTechnique.Passes[0].Apply();
            spriteBatch.Draw(tex[curTex], new Rectangle(0, 0, (int)m_nAppX, (int)m_nAppY), Color.White);
            spriteBatch.End();
            // The render target has to be unbound before its data is read back.
            GraphicsDevice.SetRenderTarget(null);   //reset screen to current texture
            renderTarget.GetData<UInt32>(pix0);
        }

        /// <summary>
        /// Draw current frame
        /// </summary>
        /// <param name="gameTime">frame rate timing</param>
        public override void Draw(GameTime gameTime)
        {
            //remove textures for preparing texture and clearing for rendertarget
            GraphicsDevice.Textures[0] = null;

            // render the particles
            RenderParticles();

            base.Draw(gameTime);
        }
    }
}
