using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using MonoGame.Framework.Content.Pipeline.Builder;

// Does the content builder's (mgcb's) part for VertexProcessor: its model importers can't load here (see README).
class Program
{
    static MeshContent Triangle(string name, Matrix transform)
    {
        MeshBuilder builder = MeshBuilder.StartMesh(name);
        builder.CreatePosition(0, 0, 0);
        builder.CreatePosition(1, 0, 0);
        builder.CreatePosition(0, 1, 0);
        builder.SetMaterial(new BasicMaterialContent());
        for (int i = 0; i < 3; i++)
            builder.AddTriangleVertex(i);
        MeshContent mesh = builder.FinishMesh();
        mesh.Transform = transform;
        return mesh;
    }

    static void Main()
    {
        NodeContent root = new NodeContent { Name = "Root" };
        root.Children.Add(Triangle("Moved", Matrix.CreateTranslation(10, 0, 0)));
        root.Children.Add(Triangle("Scaled", Matrix.CreateScale(2)));

        string dir = Path.GetTempPath();
        PipelineManager manager = new PipelineManager(dir, dir, dir);
        PipelineBuildEvent buildEvent = new PipelineBuildEvent();
        ContentProcessorContext context = new PipelineProcessorContext(manager, buildEvent);

        ModelContent model = new VertexProcessor.VertexProcessor().Process(root, context);
        Dictionary<string, object> tag = (Dictionary<string, object>)model.Tag;
        foreach (Vector3 v in (Vector3[])tag["Vertices"])
            Console.WriteLine(v);
        Console.WriteLine("Indices: " + string.Join(", ", (int[])tag["Indices"]));
    }
}
