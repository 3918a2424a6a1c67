// Stands in for JigLibX.Geometry (the JigLibX physics library, not on NuGet): the sphere and box primitives a
// collision skin is made of, and the properties its mass is worked out from.
using Microsoft.Xna.Framework;
using JigLibX.Math;

namespace JigLibX.Geometry
{
    public abstract class Primitive
    {
        public Transform Transform { get; protected set; }

        internal abstract float Volume { get; }

        /// <summary>Inertia of the given mass about the primitive's centre, in body axes.</summary>
        internal abstract Matrix Inertia(float mass);

        /// <summary>Centre of the primitive in body space.</summary>
        internal abstract Vector3 Centre { get; }
    }

    /// <summary>A sphere round its centre pos.</summary>
    public class Sphere : Primitive
    {
        public float Radius { get; private set; }

        public Sphere(Vector3 pos, float radius)
        {
            Transform = new Transform(pos, Matrix.Identity);
            Radius = radius;
        }

        internal override float Volume { get { return 4.0f / 3.0f * MathHelper.Pi * Radius * Radius * Radius; } }

        internal override Vector3 Centre { get { return Transform.Position; } }

        internal override Matrix Inertia(float mass)
        {
            float i = 0.4f * mass * Radius * Radius;
            return Matrix.CreateScale(i, i, i);
        }
    }

    /// <summary>A box with one corner at pos, reaching sideLengths along the axes of orient.</summary>
    public class Box : Primitive
    {
        public Vector3 SideLengths { get; private set; }

        public Box(Vector3 pos, Matrix orient, Vector3 sideLengths)
        {
            Transform = new Transform(pos, orient);
            SideLengths = sideLengths;
        }

        internal override float Volume { get { return SideLengths.X * SideLengths.Y * SideLengths.Z; } }

        internal override Vector3 Centre { get { return Transform.Position + Vector3.Transform(SideLengths / 2, Transform.Orientation); } }

        internal override Matrix Inertia(float mass)
        {
            Vector3 s = SideLengths * SideLengths;
            Matrix i = Matrix.CreateScale(mass / 12 * (s.Y + s.Z), mass / 12 * (s.X + s.Z), mass / 12 * (s.X + s.Y));
            return Matrix.Transpose(Transform.Orientation) * i * Transform.Orientation;
        }
    }

    public class PrimitiveProperties
    {
        public enum MassDistributionEnum { Solid }
        public enum MassTypeEnum { Mass, Density }

        internal MassTypeEnum MassType;
        internal float MassOrDensity;

        /// <summary>Solid is the only distribution there is.</summary>
        public PrimitiveProperties(MassDistributionEnum massDistribution, MassTypeEnum massType, float massOrDensity)
        {
            MassType = massType;
            MassOrDensity = massOrDensity;
        }
    }
}
