/*
 * Generates the assets the game loads: single-colour textures, fonts rasterised from one TrueType
 * file, sphere models and two-keyframe avatar animations. Each is compiled into a DesktopGL .xnb
 * file under the folder named by the first argument. Main sets the shared content folder and
 * processor context before calling any helper, and all output goes through Write, which turns a
 * backslash name into a file path. At the end, the same folder is handed to Audio and Effects so
 * they can write their own files. The animation classes are written by the pipeline's reflective
 * writer and read back by the game as its CustomAvatarAnimation types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using MonoGame.Framework.Content.Pipeline.Builder;

namespace ContentBuilder
{
    // Design-time twins of the game's CustomAvatarAnimation types: written with the pipeline's reflective writer under
    // the game's type names, so the game reads them with its reflective reader (members in the same order).
    [ContentSerializerRuntimeType("CustomAvatarAnimation.CustomAvatarAnimationData, PenaltyShootout")]
    public class AnimationData
    {
        public string Name;
        public TimeSpan Length;
        /// <summary>
        /// Both lists start empty, so they are never null when written; no generated animation adds
        /// expression keyframes.
        /// </summary>
        public List<KeyFrame> Keyframes = new List<KeyFrame>();
        public List<ExpressionKeyFrame> ExpressionKeyframes = new List<ExpressionKeyFrame>();
    }

    [ContentSerializerRuntimeType("CustomAvatarAnimation.AvatarKeyFrame, PenaltyShootout")]
    public class KeyFrame
    {
        /// <summary>
        /// Index of the bone the transform applies to; the player uses it as an index into its
        /// per-bone arrays.
        /// </summary>
        public int Bone;
        public TimeSpan Time;
        public Matrix Transform;
    }

    [ContentSerializerRuntimeType("CustomAvatarAnimation.AvatarExpressionKeyFrame, PenaltyShootout")]
    public class ExpressionKeyFrame
    {
        public TimeSpan Time;
        public AvatarExpression Expression;
    }

    // Writes the game's blank placeholder content into the Content folder given as argument.
    class Program
    {
        /// <summary>
        /// Set once at the start of Main, and Write resolves every name against it, so no helper
        /// may run before that.
        /// </summary>
        static string contentDir;
        static ContentCompiler compiler = new ContentCompiler();
        /// <summary>
        /// Font and Model pass this context to their processors.
        /// </summary>
        static PipelineProcessorContext context;

        static void Main(string[] args)
        {
            // The folder comes from the first argument and is made absolute against the current
            // directory; without an argument this line throws.
            contentDir = Path.GetFullPath(args[0]);
            PipelineManager manager = new PipelineManager(contentDir, contentDir, contentDir);
            // Matches the DesktopGL target that Write and Effects compile for.
            manager.Platform = TargetPlatform.DesktopGL;
            context = new PipelineProcessorContext(manager, new PipelineBuildEvent());

            Texture(@"Menu\Background", 1280, 720, Color.DarkGreen);
            Texture(@"Menu\sun", 128, 128, Color.Yellow);
            // Names BackgroundAnim1 to BackgroundAnim26, both ends included.
            for (int i = 1; i <= 26; i++)
                Texture(@"Menu\Background\BackgroundAnim" + i, 128, 72, Color.Green);
            Texture(@"Menu\Avatar", 220, 70, Color.White);
            Texture(@"Menu\Euro", 200, 70, Color.Blue);
            Texture(@"Menu\Penalty", 420, 70, Color.White);
            Texture(@"Menu\Shootout", 530, 100, Color.White);
            Texture(@"Menu\star", 16, 16, Color.Gold);
            Texture(@"Menu\BallSmall", 128, 128, Color.White);
            Texture(@"Menu\MenuText1", 500, 600, Color.LightGray);
            Texture(@"Menu\button", 256, 64, Color.White);
            Texture(@"Menu\Scoreboard\ScoreboardBackground", 256, 256, Color.DarkBlue);
            Texture(@"Menu\SelectTeam\TeamSelectHighlightBox1", 310, 100, Color.Yellow);
            Texture(@"Menu\SelectTeam\TeamSelectHighlightBox2", 310, 100, Color.Yellow);
            Texture(@"Menu\SelectTeam\Team1Panel", 310, 100, Color.DarkBlue);
            Texture(@"Menu\SelectTeam\Team2Panel", 310, 100, Color.DarkRed);
            Texture(@"Menu\SelectTeam\ChooseYourSide", 540, 60, Color.White);
            for (int i = 1; i <= 4; i++)
                Texture(@"Menu\SelectTeam\ControllerIcon" + i, 150, 83, Color.Gray);
            Texture(@"Menu\SelectTeam\ControllerIconArrows", 150, 84, Color.White);
            Texture(@"XboxController\ButtonA", 64, 64, Color.Green);
            Texture(@"XboxController\ButtonB", 64, 64, Color.Red);
            Texture(@"XboxController\ButtonX", 64, 64, Color.Blue);
            Texture(@"XboxController\ButtonY", 64, 64, Color.Yellow);
            Texture(@"XboxController\SmallButtonA", 32, 32, Color.Green);
            Texture(@"XboxController\SmallButtonB", 32, 32, Color.Red);
            Texture(@"XboxController\ButtonStart", 64, 64, Color.White);
            Texture(@"UI\Goal", 256, 64, Color.Green);
            Texture(@"UI\Miss", 256, 64, Color.Red);
            Texture(@"UI\Anon", 64, 64, Color.Gray);
            Texture(@"Power\PowerBarBackground", 130, 320, Color.DimGray);
            Texture(@"Power\PowerBar", 30, 275, Color.Red);
            Texture(@"Ball\FootballTex", 64, 64, Color.White);
            // Makes 91 frames of each animation, numbered 0 to 90 with four digits: i = 7 gives
            // GoalAnim0007.
            for (int i = 0; i <= 90; i++)
            {
                Texture(string.Format(@"Animations\Goal\GoalAnim{0:0000}", i), 64, 64, Color.Green);
                Texture(string.Format(@"Animations\Miss\MissAnim{0:0000}", i), 64, 64, Color.Red);
            }
            Texture(@"Flags\England", 64, 40, Color.White);
            Texture(@"Flags\France", 64, 40, Color.Blue);
            Texture(@"Flags\Germany", 64, 40, Color.Black);
            Texture(@"Flags\Spain", 64, 40, Color.Red);

            Font("Group", 24);
            Font("Title", 32);
            Font("ScoreboardFont", 20);

            // The ball's vertices are in metres and its bone scales them by 100, which Ball undoes with its 0.01
            // display scale: the mesh's bounding sphere is the ball's collision sphere.
            MeshContent ball = Sphere("football", 0.11f);
            ball.Transform = Matrix.CreateScale(100);
            Model(@"Ball\football", ball);

            // One mesh (and effect) a letter, each at its own origin: ShowText moves them one by one.
            NodeContent goalText = new NodeContent();
            // Makes five meshes named G, O, A, L and !, each a sphere of radius 5 and a child of
            // the same root node.
            foreach (char letter in "GOAL!")
                goalText.Children.Add(Sphere(letter.ToString(), 5));
            Model(@"Text\Goal", goalText);

            // Lengths in milliseconds: Avatar kicks the ball 1220 ms before the end of Shoot2.
            Animation(@"Avatar\Shoot2", 2000);
            Animation(@"Avatar\Strafe Left", 500);
            Animation(@"Avatar\Strafe Right", 500);
            Animation(@"Avatar\dive", 1500);
            Animation(@"Avatar\diveLeft", 1500);
            Animation(@"Avatar\diveLeftHigh", 1500);
            Animation(@"Avatar\pick up", 1500);

            Audio.WriteAll(contentDir);
            Effects.WriteAll(contentDir);
        }

        static void Write(string name, object content)
        {
            // Backslashes become the platform separator before .xnb is added: on Linux, Menu\sun
            // becomes Menu/sun.xnb under the content folder.
            string path = Path.Combine(contentDir, name.Replace('\\', Path.DirectorySeparatorChar) + ".xnb");
            // Creates any missing parent folders, so nested names need no setup.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
                compiler.Compile(stream, content, TargetPlatform.DesktopGL, GraphicsProfile.Reach, false, contentDir, contentDir);
        }

        static void Texture(string name, int width, int height, Color color)
        {
            // Every pixel gets the same colour through one SetPixel call, which is 921,600 calls
            // for the 1280 by 720 background. The texture has only this one mip level and is
            // compiled as it is, without a texture processor.
            PixelBitmapContent<Color> bitmap = new PixelBitmapContent<Color>(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    bitmap.SetPixel(x, y, color);
            Texture2DContent texture = new Texture2DContent();
            texture.Mipmaps.Add(bitmap);
            Write(name, texture);
        }

        static void Font(string name, float size)
        {
            // Sets the size, zero extra spacing, regular style and kerning on.
            FontDescription description = new FontDescription("DejaVuSans", size, 0, FontDescriptionStyle.Regular, true);
            description.Identity = new ContentIdentity("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf");
            // Adds the printable ASCII range from space to tilde, 95 characters in all.
            for (char c = ' '; c <= '~'; c++)
                description.Characters.Add(c);
            FontDescriptionProcessor processor = new FontDescriptionProcessor();
            // Color keeps the glyph texture uncompressed.
            processor.TextureFormat = TextureProcessorOutputFormat.Color;
            Write(name, processor.Process(description, context));
        }

        static void Model(string name, NodeContent root)
        {
            // Runs the stock model processor with its default settings on the node tree.
            Write(name, new ModelProcessor().Process(root, context));
        }

        // A plain sphere around the origin with normals and texture coordinates, and a material of its own.
        static MeshContent Sphere(string name, float radius)
        {
            // 8 rings by 16 segments give a 9 by 17 grid of positions, 153 in all, and 8 * 16 * 2
            // = 256 triangles. The first and last columns lie on the same seam and each pole row
            // repeats one point 17 times, so u can run from 0 to 1 across the seam without
            // wrapping.
            const int Rings = 8, Segments = 16;
            MeshBuilder builder = MeshBuilder.StartMesh(name);
            builder.SetMaterial(new BasicMaterialContent());
            int normals = builder.CreateVertexChannel<Vector3>(VertexChannelNames.Normal());
            int uvs = builder.CreateVertexChannel<Vector2>(VertexChannelNames.TextureCoordinate(0));

            Vector3[,] directions = new Vector3[Rings + 1, Segments + 1];
            int[,] positions = new int[Rings + 1, Segments + 1];
            for (int r = 0; r <= Rings; r++)
                for (int s = 0; s <= Segments; s++)
                {
                    // theta runs from 0 at the +Y pole to pi at the -Y pole, and phi goes once
                    // round the Y axis.
                    float theta = MathHelper.Pi * r / Rings, phi = MathHelper.TwoPi * s / Segments;
                    // A unit vector, so it serves unchanged as the vertex normal and, scaled by
                    // radius, as the position.
                    directions[r, s] = new Vector3((float)(Math.Sin(theta) * Math.Cos(phi)), (float)Math.Cos(theta),
                        (float)(Math.Sin(theta) * Math.Sin(phi)));
                    positions[r, s] = builder.CreatePosition(directions[r, s] * radius);
                }

            // Corner offsets of one grid cell, split into two triangles: (r,s), (r,s+1), (r+1,s+1)
            // and (r,s), (r+1,s+1), (r+1,s).
            int[,] quad = { { 0, 0 }, { 0, 1 }, { 1, 1 }, { 0, 0 }, { 1, 1 }, { 1, 0 } };
            for (int r = 0; r < Rings; r++)
                for (int s = 0; s < Segments; s++)
                    for (int v = 0; v < 6; v++)
                    {
                        int vr = r + quad[v, 0], vs = s + quad[v, 1];
                        // Channel values must be set before AddTriangleVertex, because it takes
                        // the values set so far for the vertex it adds.
                        builder.SetVertexChannelData(normals, directions[vr, vs]);
                        // u follows the segment and v the ring: grid corner ring 4, segment 8 maps
                        // to (0.5, 0.5).
                        builder.SetVertexChannelData(uvs, new Vector2((float)vs / Segments, (float)vr / Rings));
                        builder.AddTriangleVertex(positions[vr, vs]);
                    }
            return builder.FinishMesh();
        }

        // A still placeholder: every bone at rest from start to end (keyframes of the root bone only).
        static void Animation(string name, int lengthMillis)
        {
            AnimationData data = new AnimationData();
            data.Name = name;
            data.Length = TimeSpan.FromMilliseconds(lengthMillis);
            data.Keyframes.Add(new KeyFrame { Bone = 0, Time = TimeSpan.Zero, Transform = Matrix.Identity });
            // The end keyframe gives bone 0 a later frame at every position before Length, so the
            // player blends identity to identity and the pose holds steady to the end.
            data.Keyframes.Add(new KeyFrame { Bone = 0, Time = data.Length, Transform = Matrix.Identity });
            Write(name, data);
        }
    }
}
