// Stands in for JigLibX.Math (the JigLibX physics library, not on NuGet): the position and orientation a primitive
// is placed at inside its body.
using Microsoft.Xna.Framework;

namespace JigLibX.Math
{
    public struct Transform
    {
        public Vector3 Position;
        public Matrix Orientation;

        public Transform(Vector3 position, Matrix orientation)
        {
            Position = position;
            Orientation = orientation;
        }
    }
}
