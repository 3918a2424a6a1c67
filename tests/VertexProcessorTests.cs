/*
 * Loads VertexProcessor.dll into a MonoGame PipelineManager, creates the processor by name and
 * runs it over a root node holding two quad meshes. The model's Tag is then checked. Each triangle
 * corner is put through its mesh's transform and the root's translation and listed once per index,
 * so the indices are just 0 to 11. The mesh names must also come out in order.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using MonoGame.Framework.Content.Pipeline.Builder;
using Xunit;

public class VertexProcessorTests
{
    // A quad: four positions, six indices, so a shared position shows up once per index.
    static MeshContent Quad(string name, Matrix transform)
    {
        MeshBuilder builder = MeshBuilder.StartMesh(name);
        builder.CreatePosition(0, 0, 0);
        builder.CreatePosition(1, 0, 0);
        builder.CreatePosition(1, 1, 0);
        builder.CreatePosition(0, 1, 0);
        builder.SetMaterial(new BasicMaterialContent());
        // Two triangles, 0-1-2 and 0-2-3, share positions 0 and 2.
        foreach (int i in new[] { 0, 1, 2, 0, 2, 3 })
            builder.AddTriangleVertex(i);
        MeshContent mesh = builder.FinishMesh();
        mesh.Transform = transform;
        return mesh;
    }

    [Fact]
    public void ProcessorFoundByName_TagsEachMeshsVerticesByItsAbsoluteTransform()
    {
        // The root adds z 5 to both meshes: Moved's (1, 1, 0) becomes (11, 1, 5) and Scaled's (1,
        // 1, 0) becomes (2, 2, 5).
        NodeContent root = new NodeContent { Name = "Root", Transform = Matrix.CreateTranslation(0, 0, 5) };
        root.Children.Add(Quad("Moved", Matrix.CreateTranslation(10, 0, 0)));
        root.Children.Add(Quad("Scaled", Matrix.CreateScale(2)));
        string dir = Path.GetTempPath();
        PipelineManager manager = new PipelineManager(dir, dir, dir);
        manager.AddAssembly(Path.Combine(System.AppContext.BaseDirectory, "VertexProcessor.dll"));
        IContentProcessor processor = manager.CreateProcessor("VertexProcessor", new OpaqueDataDictionary());

        // The processor is called directly with a context, not through a build.
        ModelContent model = (ModelContent)processor.Process(root, new PipelineProcessorContext(manager, new PipelineBuildEvent()));

        Dictionary<string, object> tag = (Dictionary<string, object>)model.Tag;
        Assert.Equal(new[]
        {
            new Vector3(10, 0, 5), new Vector3(11, 0, 5), new Vector3(11, 1, 5),
            new Vector3(10, 0, 5), new Vector3(11, 1, 5), new Vector3(10, 1, 5),
            new Vector3(0, 0, 5), new Vector3(2, 0, 5), new Vector3(2, 2, 5),
            new Vector3(0, 0, 5), new Vector3(2, 2, 5), new Vector3(0, 2, 5),
        }, (Vector3[])tag["Vertices"]);
        // Every triangle corner is its own vertex, so the indices simply count up through all
        // twelve.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, (int[])tag["Indices"]);
        Assert.Equal(new[] { "Moved", "Scaled" }, new[] { model.Meshes[0].Name, model.Meshes[1].Name });
    }
}
