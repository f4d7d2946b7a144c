// Content-pipeline stand-in for the ball's 3D art: imports a .ball file (its text is the radius)
// as a blank octahedron mesh for ModelProcessor, so no model importer library is needed.
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace PastRoller.ContentPipeline
{
    [ContentImporter(".ball", DisplayName = "Placeholder ball", DefaultProcessor = "ModelProcessor")]
    public class BallImporter : ContentImporter<NodeContent>
    {
        public override NodeContent Import(string filename, ContentImporterContext context)
        {
            float radius = float.Parse(File.ReadAllText(filename).Trim(), CultureInfo.InvariantCulture);
            Vector3[] corners = { Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, -Vector3.UnitX, -Vector3.UnitY, -Vector3.UnitZ };
            MeshBuilder builder = MeshBuilder.StartMesh("ball");
            foreach (Vector3 corner in corners)
                builder.CreatePosition(corner * radius);
            builder.SetMaterial(new BasicMaterialContent());
            int normal = builder.CreateVertexChannel<Vector3>(VertexChannelNames.Normal(0));
            // Eight faces, each one corner on X, Y and Z, wound clockwise seen from outside (XNA's front face).
            for (int face = 0; face < 8; face++)
            {
                int x = (face & 1) == 0 ? 0 : 3, y = (face & 2) == 0 ? 1 : 4, z = (face & 4) == 0 ? 2 : 5;
                int[] triangle = ((face ^ (face >> 1) ^ (face >> 2)) & 1) == 0 ? new[] { x, z, y } : new[] { x, y, z };
                foreach (int corner in triangle)
                {
                    builder.SetVertexChannelData(normal, corners[corner]);
                    builder.AddTriangleVertex(corner);
                }
            }
            return builder.FinishMesh();
        }
    }
}
