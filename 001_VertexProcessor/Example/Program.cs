/*
 * Builds a small scene in memory, two one-triangle meshes under a root node with different
 * transforms, and runs the VertexProcessor plug-in on it outside the content builder. The
 * processor is found by its name once its assembly has been added to a PipelineManager, and it
 * gets a processor context made from that manager. Its output is read back from the model's Tag,
 * and the Vertices and Indices entries found there are printed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using MonoGame.Framework.Content.Pipeline.Builder;

// Does the content builder's (mgcb's) part for VertexProcessor: its model importers can't load here (see README).
// Like mgcb's /reference and /processor, the plug-in's assembly is given to a PipelineManager and the processor is
// created by its name.
class Program
{
    /// <summary>
    /// Each call makes a fresh mesh: three positions, a basic material and one triangle over
    /// positions 0, 1 and 2. The transform is stored on the mesh and is not applied to its
    /// positions here.
    /// </summary>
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
        manager.AddAssembly(Path.Combine(AppContext.BaseDirectory, "VertexProcessor.dll"));
        IContentProcessor processor = manager.CreateProcessor("VertexProcessor", new OpaqueDataDictionary());
        PipelineBuildEvent buildEvent = new PipelineBuildEvent();
        ContentProcessorContext context = new PipelineProcessorContext(manager, buildEvent);

        // The casts expect a ModelContent whose Tag is a dictionary holding a Vector3 array under
        // Vertices and an int array under Indices; output of any other shape throws here or at the
        // lookups below.
        ModelContent model = (ModelContent)processor.Process(root, context);
        Dictionary<string, object> tag = (Dictionary<string, object>)model.Tag;
        foreach (Vector3 v in (Vector3[])tag["Vertices"])
            Console.WriteLine(v);
        Console.WriteLine("Indices: " + string.Join(", ", (int[])tag["Indices"]));
    }
}
