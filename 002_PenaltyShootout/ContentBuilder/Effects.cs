/*
 * Assembles each effect's MGFX bytes by hand with a BinaryWriter and has ContentCompiler wrap them
 * as DesktopGL .xnb files. Write lays out the body in a fixed order: constant buffer, two shaders,
 * parameters, technique and a trailing signature. Shader and Parameter write the repeated records.
 * Write then hashes the body into the effect key and puts the header in front of it. Records refer
 * to parameters by their position in the list, so the matrix must stay first and the texture
 * second.
 */
using System.IO;
using System.Text;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using Microsoft.Xna.Framework.Graphics;

namespace ContentBuilder
{
    /// <summary>
    /// Writes the game's effects as MonoGame MGFX (version 10, OpenGL profile) in .xnb files: one technique
    /// with one pass that draws the texture plainly through the matrix parameter, written in GLSL the way
    /// MonoGame's OpenGL Effect reads it; the other parameters only exist to be set.
    /// </summary>
    static class Effects
    {
        /// <summary>
        /// Multiplies the position by the four rows of the matrix held in the constant buffer, then
        /// adjusts y, xy and z with posFixup, a uniform that no effect parameter writes. The step z
        /// * 2 - w maps depth from the range 0..w to -w..w.
        /// </summary>
        const string VertexShader =
            "uniform vec4 vs_uniforms_vec4[4];\n" +
            "uniform vec4 posFixup;\n" +
            "attribute vec4 vs_v0;\n" +
            "attribute vec4 vs_v1;\n" +
            "varying vec4 vTexCoord0;\n" +
            "void main()\n" +
            "{\n" +
            "    gl_Position = vec4(dot(vs_v0, vs_uniforms_vec4[0]), dot(vs_v0, vs_uniforms_vec4[1]), dot(vs_v0, vs_uniforms_vec4[2]), dot(vs_v0, vs_uniforms_vec4[3]));\n" +
            "    vTexCoord0 = vs_v1;\n" +
            "    gl_Position.y = gl_Position.y * posFixup.y;\n" +
            "    gl_Position.xy += posFixup.zw * gl_Position.ww;\n" +
            "    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n" +
            "}\n";

        /// <summary>
        /// The precision line is compiled only under GL_ES, where fragment shaders need a default
        /// float precision.
        /// </summary>
        const string PixelShader =
            "#ifdef GL_ES\n" +
            "precision mediump float;\n" +
            "#endif\n" +
            "uniform sampler2D ps_s0;\n" +
            "varying vec4 vTexCoord0;\n" +
            "void main()\n" +
            "{\n" +
            "    gl_FragColor = texture2D(ps_s0, vTexCoord0.xy);\n" +
            "}\n";

        public static void WriteAll(string contentDir)
        {
            Write(Path.Combine(contentDir, "fade.xnb"), "MatrixTransform", new string[0], new string[0]);
            // File.Create needs the Flags folder to exist before the flag effect is written into
            // it.
            Directory.CreateDirectory(Path.Combine(contentDir, "Flags"));
            Write(Path.Combine(contentDir, "Flags", "FlagEffect.xnb"), "wvp",
                new string[] { "AmbientIntensity", "Time" }, new string[] { "LightDirection", "AmbientColor" });
        }

        static void Write(string path, string matrix, string[] scalars, string[] vectors)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);

            // constant buffer: the matrix (parameter 0) at offset 0
            w.Write(1); w.Write("vs_uniforms_vec4"); w.Write((short)64); w.Write(1); w.Write(0); w.Write((ushort)0);

            // shaders: 0 vertex (position, texture coordinate), 1 pixel (sampler on parameter 1)
            w.Write(2);
            Shader(w, true, VertexShader);
            w.Write((byte)0); w.Write((byte)1); w.Write((byte)0);
            w.Write((byte)2);
            w.Write("vs_v0"); w.Write((byte)VertexElementUsage.Position); w.Write((byte)0); w.Write((short)0);
            w.Write("vs_v1"); w.Write((byte)VertexElementUsage.TextureCoordinate); w.Write((byte)0); w.Write((short)0);
            Shader(w, false, PixelShader);
            // The pixel shader's record follows the same layout as the vertex one. It has a single
            // sampler, and the sampler's last byte ties ps_s0 to parameter 1, the Texture written
            // second below. It has no constant buffers and no attributes.
            w.Write((byte)1); w.Write((byte)0); w.Write((byte)0); w.Write((byte)0); w.Write(false); w.Write("ps_s0"); w.Write((byte)1);
            w.Write((byte)0); w.Write((byte)0);

            // parameters
            w.Write(2 + scalars.Length + vectors.Length);
            // The count written above covers the matrix and Texture plus one per extra name: 2 for
            // fade, 6 for the flag effect. The matrix's default value is the identity, written row
            // by row as sixteen floats.
            Parameter(w, EffectParameterClass.Matrix, EffectParameterType.Single, matrix, 4, 4);
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    w.Write(i == j ? 1f : 0f);
            Parameter(w, EffectParameterClass.Object, EffectParameterType.Texture2D, "Texture", 0, 0);
            foreach (string name in scalars)
            {
                Parameter(w, EffectParameterClass.Scalar, EffectParameterType.Single, name, 1, 1);
                w.Write(0f);
            }
            foreach (string name in vectors)
            {
                // Each vector is declared as 1 row by 3 columns with a zero default, so it holds
                // three floats.
                Parameter(w, EffectParameterClass.Vector, EffectParameterType.Single, name, 1, 3);
                w.Write(0f); w.Write(0f); w.Write(0f);
            }

            // one technique with one pass of shaders 0 and 1, no state objects
            w.Write(1); w.Write("Technique1"); w.Write(0);
            // After its name and zero annotations, the pass refers to shader 0 and shader 1 by
            // index, the order in which they were written above.
            w.Write(1); w.Write("Pass1"); w.Write(0); w.Write(0); w.Write(1); w.Write(false); w.Write(false); w.Write(false);
            // The body ends with the signature again, and these bytes are part of what the key is
            // computed from.
            w.Write(Encoding.ASCII.GetBytes("MGFX"));

            // header: signature, version, profile (OpenGL), effect key (MonoGame caches effects by it)
            int key = 17;
            // A running hash over every body byte that wraps on int overflow. For example, the
            // bytes 1, 0 give 17 * 31 + 1 = 528, then 528 * 31 + 0 = 16368. Effects with equal
            // bodies get equal keys.
            foreach (byte b in body.ToArray())
                key = key * 31 + b;
            MemoryStream mgfx = new MemoryStream();
            BinaryWriter h = new BinaryWriter(mgfx);
            h.Write(Encoding.ASCII.GetBytes("MGFX")); h.Write((byte)10); h.Write((byte)0); h.Write(key);
            h.Write(body.ToArray());

            // The compiler wraps the finished MGFX bytes as compiled effect content for DesktopGL,
            // with the Reach profile and no compression.
            using (FileStream file = File.Create(path))
                new ContentCompiler().Compile(file, new CompiledEffectContent(mgfx.ToArray()), TargetPlatform.DesktopGL,
                    GraphicsProfile.Reach, false, Path.GetDirectoryName(path), Path.GetDirectoryName(path));
        }

        static void Shader(BinaryWriter w, bool vertex, string glsl)
        {
            byte[] code = Encoding.ASCII.GetBytes(glsl);
            // Each shader record is the stage flag, then the GLSL byte count, then the ASCII
            // bytes.
            w.Write(vertex); w.Write(code.Length); w.Write(code);
        }

        static void Parameter(BinaryWriter w, EffectParameterClass cls, EffectParameterType type, string name, byte rows, byte columns)
        {
            // class, type, name, semantic, annotations, rows, columns, elements, struct members
            w.Write((byte)cls); w.Write((byte)type); w.Write(name); w.Write(""); w.Write(0);
            // Every parameter gets an empty semantic and no annotations, elements or struct
            // members; rows and columns give its shape.
            w.Write(rows); w.Write(columns); w.Write(0); w.Write(0);
        }
    }
}
