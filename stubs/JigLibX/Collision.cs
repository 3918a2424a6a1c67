// Stands in for JigLibX.Collision (the JigLibX physics library, not on NuGet): collision skins made of primitives,
// the collision system that holds them (the brute-force one), the callback a skin asks about its collisions, and
// the material table.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using JigLibX.Geometry;
using JigLibX.Physics;

namespace JigLibX.Collision
{
    /// <summary>Told of a collision between skin0 (the skin it is on) and skin1; returns whether to respond to it.</summary>
    public delegate bool CollisionCallbackFn(CollisionSkin skin0, CollisionSkin skin1);

    public class MaterialTable
    {
        public enum MaterialID { Unset, UserDefined, NotBouncySmooth, NotBouncyNormal, NotBouncyRough, NormalSmooth, NormalNormal, NormalRough, BouncySmooth, BouncyNormal, BouncyRough }

        /// <summary>Bounce (0.2, 0.5, 0.8) and friction (0.2, 0.5, 0.8) of a pair, the mean of the two materials'.</summary>
        internal static void GetPairProperties(int id0, int id1, out float elasticity, out float friction)
        {
            elasticity = (Part(Grid(id0) / 3) + Part(Grid(id1) / 3)) / 2;
            friction = (Part(Grid(id0) % 3) + Part(Grid(id1) % 3)) / 2;
        }

        // from NotBouncySmooth on, the ids count bounce in threes and roughness within them; Unset and UserDefined are NormalNormal
        static int Grid(int id)
        {
            return id < (int)MaterialID.NotBouncySmooth ? 4 : id - (int)MaterialID.NotBouncySmooth;
        }

        static float Part(int step)
        {
            return 0.2f + 0.3f * step;
        }
    }

    public class CollisionSkin
    {
        List<Primitive> primitives = new List<Primitive>();
        internal List<int> Materials = new List<int>();

        internal Body Owner { get; private set; }
        public List<CollisionSkin> NonCollidables = new List<CollisionSkin>();
        public event CollisionCallbackFn callbackFn;

        public CollisionSkin(Body owner)
        {
            Owner = owner;
        }

        public void AddPrimitive(Primitive prim, int materialID)
        {
            primitives.Add(prim);
            Materials.Add(materialID);
        }

        public Primitive GetPrimitiveLocal(int prim)
        {
            return primitives[prim];
        }

        internal int NumPrimitives
        {
            get { return primitives.Count; }
        }

        /// <summary>Mass, centre of mass, and inertia about the body origin and about the centre of mass.</summary>
        public void GetMassProperties(PrimitiveProperties primitiveProperties, out float mass, out Vector3 centerOfMass, out Matrix inertiaTensor, out Matrix inertiaTensorCoM)
        {
            float volume = 0;
            foreach (Primitive prim in primitives)
                volume += prim.Volume;
            mass = primitiveProperties.MassType == PrimitiveProperties.MassTypeEnum.Density ? primitiveProperties.MassOrDensity * volume : primitiveProperties.MassOrDensity;

            centerOfMass = Vector3.Zero;
            foreach (Primitive prim in primitives)
                centerOfMass += prim.Centre * prim.Volume / volume;

            inertiaTensor = new Matrix();
            inertiaTensorCoM = new Matrix();
            foreach (Primitive prim in primitives)
            {
                float m = mass * prim.Volume / volume;
                inertiaTensor += prim.Inertia(m) + Shift(m, prim.Centre);
                inertiaTensorCoM += prim.Inertia(m) + Shift(m, prim.Centre - centerOfMass);
            }
            inertiaTensor.M44 = inertiaTensorCoM.M44 = 1;
        }

        // parallel axes: inertia added by moving mass m by d
        static Matrix Shift(float m, Vector3 d)
        {
            return (Matrix.CreateScale(d.LengthSquared()) - new Matrix(d.X * d.X, d.X * d.Y, d.X * d.Z, 0, d.Y * d.X, d.Y * d.Y, d.Y * d.Z, 0, d.Z * d.X, d.Z * d.Y, d.Z * d.Z, 0, 0, 0, 0, 1)) * m;
        }

        /// <summary>Asks the callback, if any, whether to respond to a collision with other.</summary>
        internal bool CallCallback(CollisionSkin other)
        {
            return callbackFn == null || callbackFn(this, other);
        }
    }

    public abstract class CollisionSystem
    {
        internal List<CollisionSkin> Skins = new List<CollisionSkin>();

        public void AddCollisionSkin(CollisionSkin skin)
        {
            Skins.Add(skin);
        }

        /// <summary>
        /// Whether a sphere (centre, radius) touches a box (corner, orientation, side lengths), all in world space;
        /// if so, the normal out of the box towards the sphere and how deep they overlap.
        /// </summary>
        internal static bool SphereBox(Vector3 centre, float radius, Vector3 corner, Matrix orient, Vector3 sides, out Vector3 normal, out float depth)
        {
            Vector3 local = Vector3.Transform(centre - corner, Matrix.Transpose(orient));
            Vector3 diff = local - Vector3.Clamp(local, Vector3.Zero, sides);
            float dist = diff.Length();
            normal = Vector3.Zero;
            depth = 0;
            if (dist > radius)
                return false;

            if (dist > 0)
            {
                normal = diff / dist;
                depth = radius - dist;
            }
            else
            {
                // centre inside the box: out through the nearest face
                float[] toFace = { local.X, sides.X - local.X, local.Y, sides.Y - local.Y, local.Z, sides.Z - local.Z };
                Vector3[] faceNormal = { -Vector3.UnitX, Vector3.UnitX, -Vector3.UnitY, Vector3.UnitY, -Vector3.UnitZ, Vector3.UnitZ };
                int nearest = 0;
                for (int i = 1; i < 6; i++)
                    if (toFace[i] < toFace[nearest])
                        nearest = i;
                normal = faceNormal[nearest];
                depth = toFace[nearest] + radius;
            }
            normal = Vector3.TransformNormal(normal, orient);
            return true;
        }
    }

    /// <summary>The collision system that checks every pair of skins.</summary>
    public class CollisionSystemBrute : CollisionSystem
    {
    }
}
