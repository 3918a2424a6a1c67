/*
 * Builds a model as the standard model processor does, then attaches a flat copy of its geometry
 * to the model's Tag. A recursive walk of the node tree runs first and fills the vertex and index
 * lists, which Process copies into a dictionary under "Vertices" and "Indices".
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace VertexProcessor
{
    [ContentProcessor(DisplayName = "VertexProcessor")]
    public class VertexProcessor : ModelProcessor
    {
        public override ModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            FindVertices(input);

            ModelContent model = base.Process(input, context);
            Dictionary<string, object> tag = new Dictionary<string, object>();
            model.Tag = tag;

            tag.Add("Vertices", vertices.ToArray<Vector3>());
            tag.Add("Indices", indices.ToArray<int>());

            return model;
        }

        private void FindVertices(NodeContent node)
        {
            MeshContent meshContent = node as MeshContent;

            if (meshContent != null) {
                // AbsoluteTransform moves each position into the root node's space, so vertices
                // from different meshes line up together.
                Matrix xform = meshContent.AbsoluteTransform;
                foreach (GeometryContent geometry in meshContent.Geometry) {
                    // Positions are copied per index, not shared: two triangles with indices
                    // 0,1,2,2,1,3 give six vertices and indices 0 through 5.
                    foreach (int i in geometry.Indices) {
                        Vector3 v = geometry.Vertices.Positions[i];
                        v = Vector3.Transform(v, xform);
                        vertices.Add(v);
                        indices.Add(nextIndex);
                        nextIndex++;
                    }
                }
            }

            foreach (NodeContent child in node.Children) {
                FindVertices(child);
            }
        }
        /// <summary>
        /// Counts across every mesh, so indices stay unique over the whole tree.
        /// </summary>
        int nextIndex = 0;
        List<Vector3> vertices = new List<Vector3>();
        List<int> indices = new List<int>();
    }
}
