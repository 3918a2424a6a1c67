// Stands in for JigLibX.Physics (the JigLibX physics library, not on NuGet): rigid bodies that fall under gravity and
// move with their velocity, the physics system that steps them and makes their spheres meet the boxes in its collision
// system, and the controller base class. Bodies do not turn: a body keeps the orientation it is moved to.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using JigLibX.Collision;
using JigLibX.Geometry;

namespace JigLibX.Physics
{
    public class Body
    {
        Vector3 force;
        Vector3 velocity;

        public Vector3 Position { get; private set; }
        public Matrix Orientation { get; private set; }
        public float Mass { get; set; }
        /// <summary>
        /// BodyInertia is stored but never read in this stub; JigLibX uses it for a body's turning.
        /// </summary>
        public Matrix BodyInertia { get; set; }
        public bool ApplyGravity { get; set; }
        public bool Immovable { get; set; }
        public bool IsActive { get; private set; }
        public CollisionSkin CollisionSkin { get; set; }

        public Body()
        {
            Orientation = Matrix.Identity;
            Mass = 1;
            IsActive = true;
        }

        /// <summary>Puts the body into the current physics system, which then moves it.</summary>
        public void EnableBody()
        {
            if (!PhysicsSystem.CurrentPhysicsSystem.Bodies.Contains(this))
                PhysicsSystem.CurrentPhysicsSystem.Bodies.Add(this);
        }

        public void DisableBody()
        {
            PhysicsSystem.CurrentPhysicsSystem.Bodies.Remove(this);
        }

        /// <summary>An inactive body is left where it is.</summary>
        public void SetInactive()
        {
            IsActive = false;
        }

        public void MoveTo(Vector3 pos, Matrix orientation)
        {
            Position = pos;
            Orientation = orientation;
        }

        public void AddWorldForce(Vector3 f)
        {
            force += f;
        }

        public void ClearForces()
        {
            force = Vector3.Zero;
        }

        public void ClearVelChanged()
        {
            velocity = Vector3.Zero;
        }

        /// <summary>Moves the body on by dt under gravity and the forces added since the last step.</summary>
        internal void Integrate(float dt, Vector3 gravity)
        {
            if (ApplyGravity)
                force += gravity * Mass;
            velocity += force / Mass * dt;
            Position += velocity * dt;
            force = Vector3.Zero;
        }

        /// <summary>Pushes the body out along normal by depth and takes away its speed into the normal, bouncing and rubbing.</summary>
        internal void Respond(Vector3 normal, float depth, float elasticity, float friction)
        {
            Position += normal * depth;
            float into = Vector3.Dot(velocity, normal);
            if (into >= 0)
                return;
            if (into > -0.5f)
                elasticity = 0;     // too slow to bounce: come to rest on it
            float change = -(1 + elasticity) * into;
            Vector3 slide = velocity - into * normal;
            float slideSpeed = slide.Length();
            velocity += change * normal;
            if (slideSpeed > 0)
                velocity -= slide / slideSpeed * MathHelper.Min(slideSpeed, friction * change);
        }
    }

    public class PhysicsSystem
    {
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);

        public static PhysicsSystem CurrentPhysicsSystem { get; set; }

        internal List<Body> Bodies = new List<Body>();

        /// <summary>Set by the game before it adds skins: as in JigLibX, a physics system starts without one.</summary>
        public CollisionSystem CollisionSystem { get; set; }

        /// <summary>Makes a physics system; it becomes the current one.</summary>
        public PhysicsSystem()
        {
            CurrentPhysicsSystem = this;
        }

        /// <summary>
        /// Steps the enabled, active, movable bodies on by dt; then each sphere of their skins that touches a box of another
        /// skin in the collision system (neither in the other's NonCollidables) asks both skins' callbacks, and the body
        /// responds unless one of them says no.
        /// </summary>
        public void Integrate(float dt)
        {
            foreach (Body body in Bodies)
            {
                if (body.Immovable || !body.IsActive)
                    continue;
                body.Integrate(dt, gravity);

                CollisionSkin skin = body.CollisionSkin;
                if (!CollisionSystem.Skins.Contains(skin))
                    continue;
                // Only spheres of the moving body are tested against boxes of other skins here,
                // where JigLibX detects many more pairs of primitives.
                foreach (CollisionSkin other in CollisionSystem.Skins)
                {
                    if (other == skin || skin.NonCollidables.Contains(other) || other.NonCollidables.Contains(skin))
                        continue;
                    for (int i = 0; i < skin.NumPrimitives; i++)
                    {
                        Sphere sphere = skin.GetPrimitiveLocal(i) as Sphere;
                        if (sphere == null)
                            continue;
                        Vector3 centre = body.Position + Vector3.Transform(sphere.Transform.Position, body.Orientation);
                        for (int j = 0; j < other.NumPrimitives; j++)
                        {
                            Box box = other.GetPrimitiveLocal(j) as Box;
                            if (box == null)
                                continue;
                            Vector3 normal;
                            float depth;
                            if (!CollisionSystem.SphereBox(centre, sphere.Radius,
                                other.Owner.Position + Vector3.Transform(box.Transform.Position, other.Owner.Orientation),
                                box.Transform.Orientation * other.Owner.Orientation, box.SideLengths, out normal, out depth))
                                continue;
                            bool respond = skin.CallCallback(other);
                            if (other.CallCallback(skin) && respond)
                            {
                                float elasticity, friction;
                                MaterialTable.GetPairProperties(skin.Materials[i], other.Materials[j], out elasticity, out friction);
                                body.Respond(normal, depth, elasticity, friction);
                                centre += normal * depth;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>Base of controllers that act on bodies; the owner calls UpdateController each frame.</summary>
    public abstract class Controller
    {
        public abstract void UpdateController(float dt);
    }
}
