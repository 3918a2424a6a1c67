/*
 * Builds a flat 32 by 16 vertex grid once and draws it with a flag effect loaded from content.
 * Each update passes the effect a running time value, which the shader can use to animate the
 * surface. Initialize must run before Update or Draw: it creates the effect, and Draw also binds
 * the vertex and index buffers that Initialize fills. When Shadow is set, each Draw first renders
 * a translucent dark copy offset behind the flag, then renders the textured flag itself.
 */
#region Using Statements
using System;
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
    public class AnimatedFlag : GameComponent
    {
        #region Object data
        Effect effect;
        public Texture2D Texture;
        Texture2D shadowTexture;
        public Matrix World;
        public bool Shadow { get; set; }

        VertexBuffer vb;
        IndexBuffer ib;
        #endregion

        public AnimatedFlag(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            Vector2 scale = new Vector2(0.25f, 0.25f);
            VertexPositionNormalTexture[] vertices;
            vertices = new VertexPositionNormalTexture[32 * 16];

            // With a spacing of 0.25 and an origin of -(4, 2), the grid is centred near zero: x
            // runs from -4 to 3.75 and y from -2 to 1.75.
            Vector2 origin = -new Vector2(16 * scale.X, 8 * scale.Y);
            for (int i = 0; i < 32; i++)
            {
                for (int j = 0; j < 16; j++)
                {
                    // Vertices are stored row by row, so vertex (i, j) sits at i + j*32 and the
                    // vertex one row up is 32 entries further on; the index loop below relies on
                    // this layout.
                    int index = i + j * 32;

                    vertices[index].Position = new Vector3(i * scale.X + origin.X, j * scale.Y + origin.Y, 0);
                    // v is flipped so that row 0, the bottom of the grid, samples the bottom of
                    // the texture; u runs from 0 to 31/32 across the columns.
                    vertices[index].TextureCoordinate = new Vector2(i / 32.0f, 1.0f - j / 16.0f);
                    vertices[index].Normal = Vector3.Forward;
                }
            }
            vb = new VertexBuffer(Game.GraphicsDevice,
                        typeof(VertexPositionNormalTexture),
                        vertices.Length, BufferUsage.WriteOnly);
            vb.SetData(vertices);

            // Create a ushort array to hold the indices of the flag grid
            ushort[] indices = new ushort[31 * 15 * 6];

            // Populate the array with references to indices in the vertex buffer
            int n = 0;
            // Walks 15 rows by 31 columns of quads. Each quad's corners are offset, offset+1,
            // offset+32 and offset+33, split into two triangles, which fills exactly 2790 indices.
            // The highest index is 33+30+14*32 = 511, the last vertex, so it fits in 16 bits.
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 31; j++)
                {
                    int offset = j + i * 32;
                    indices[n++] = (ushort)(offset);
                    indices[n++] = (ushort)(1 + offset);
                    indices[n++] = (ushort)(32 + offset);

                    indices[n++] = (ushort)(1 + offset);
                    indices[n++] = (ushort)(33 + offset);
                    indices[n++] = (ushort)(32 + offset);
                }
            }

            ib = new IndexBuffer(Game.GraphicsDevice, IndexElementSize.SixteenBits,
                indices.Length, BufferUsage.WriteOnly);
            ib.SetData(indices);

            effect = Game.Content.Load<Effect>("Flags\\FlagEffect");
            effect.Parameters["LightDirection"].SetValue(Game1.vLightDirection);
            effect.Parameters["AmbientIntensity"].SetValue(0.5f);
            effect.Parameters["AmbientColor"].SetValue(Game1.vAmbient);
            // This binds whatever Texture held before Initialize; Draw sets the parameter again on
            // every call.
            effect.Parameters["Texture"].SetValue(Texture);

            // An 8x8 black texture at 0.2 alpha, so the alpha-blended shadow pass only darkens
            // what lies behind it.
            shadowTexture = new Texture2D(Game.GraphicsDevice, 8, 8);
            Color[] data = new Color[64];
            for (int i = 0; i < 64; i++) data[i] = new Color(0, 0, 0, 0.2f);
            shadowTexture.SetData(data);

            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // Time is scaled by three, so 2 seconds of game time sends 6.
            effect.Parameters["Time"].SetValue((float)gameTime.TotalGameTime.TotalSeconds * 3.0f);

            base.Update(gameTime);
        }

        public void Draw(Camera camera)
        {
            Game.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            // Culling is off so both faces of the flat grid are visible.
            Game.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            Game.GraphicsDevice.Indices = ib;

            Game.GraphicsDevice.SetVertexBuffer(vb);

            if (Shadow)
            {
                Game.GraphicsDevice.BlendState = BlendState.AlphaBlend;
                // World is applied first, then a world-space shift of (0.2, -0.2, -1) moves the
                // shadow copy slightly right, down and toward negative Z.
                effect.Parameters["wvp"].SetValue(World * Matrix.CreateTranslation(new Vector3(0.2f, -0.2f, -1)) * camera.View * camera.Projection);
                effect.Parameters["Texture"].SetValue(shadowTexture);

                effect.Techniques[0].Passes[0].Apply();

                // The primitive count is IndexCount/3, which is 930 triangles over all 512
                // vertices.
                Game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                    0, 0, vb.VertexCount, 0, ib.IndexCount / 3);
            }

            // The shadow pass may have left AlphaBlend and the shadow texture bound, so both are
            // reset before the main pass.
            Game.GraphicsDevice.BlendState = BlendState.Opaque;
            effect.Parameters["wvp"].SetValue(World * camera.View * camera.Projection);
            effect.Parameters["Texture"].SetValue(Texture);

            effect.Techniques[0].Passes[0].Apply();

            Game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                0, 0, vb.VertexCount, 0, ib.IndexCount / 3);
        }
    }
}
