using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using JigLibX.Physics;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Math;


namespace PenaltyShootout
{
    /// <summary>
    /// Football ball game component.
    /// This class load and display ball, as well as manage its physics.<br/>
    /// Physic are simulate by the use of JigLibX (http://www.jiglibx.com/) and a custom controller. <br/>
    /// Provide method to return PhysicsBody, apply force and reset. Ball is affected by gravity.<br/>
    /// Credit to Microsoft for footballxtryte.zip asset (http://forums.create.msdn.com/forums/p/17626/103095.aspx)
    /// </summary>
    public class Ball : DrawableGameComponent
    {
        #region Constants
        /// <summary>
        /// Friction constant to simulate air friction and decelleration.
        /// </summary>
        private const float friction = 10.0f;
        /// <summary>
        /// Gravity constant
        /// </summary>
        private const float gravity = 10.0f;
        #endregion

        #region Variables & Properties
        /// <summary>
        /// Used to hold the football ball model and then get its mesh.
        /// </summary>
        private Model ball;

        /// <summary>
        /// Streching football texture to sphere
        /// </summary>
        private Texture2D ballTex;

        /// <summary>
        /// Store model bone transformation for drawing.
        /// </summary>
        private Matrix[] modelTransforms;

        /// <summary>
        /// object containing camera view and projection.
        /// </summary>
        private Camera cam;
        /// <summary>
        /// Ball world matrix, used only for convenience. This don't contain the real position of ball, and for this reason should not be
        /// used for collison detection. Use the AbsoluteBoneTransform for collision detection instead.
        /// </summary>
        private Matrix world;

        /// <summary>
        /// initial ball position, should be set according to map
        /// </summary>
        private readonly Vector3 startPosition = new Vector3(-0.1f, 0.2f, -39.2f);

        /// <summary>
        /// controller for the ball
        /// </summary>
        private BallController controller;

        /// <summary>
        /// ball body to hold ball physics on. See JigLibX explanation.
        /// </summary>
        private Body body;

        /// <summary>
        /// collision skin to define form of the ball body, sphere. See JigLibX explanation
        /// </summary>
        private CollisionSkin collision;

        /// <summary>
        /// Football ball model.
        /// </summary>
        public Model BallModel
        {
            // Null until LoadContent has run.
            get { return ball; }
        }

        /// <summary>
        /// Return the ball body simulation. See JigLibX explanation.
        /// </summary>
        public Body PhysicsBody
        {
            get { return body; }
        }

        /// <summary>
        /// return true if the body is currentlty active
        /// </summary>
        public bool IsMoving
        {
            // Reads the physics body, so it throws NullReferenceException if used before
            // LoadContent creates the body.
            get { return body.IsActive; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Used by main game class to create the football game componment and all its elements.
        /// </summary>
        /// <param name="game">Parent game.</param>
        /// <param name="camera">Camera to use.</param>
        public Ball(Game game, Camera camera)
            : base(game)
        {
            cam = camera;
        }
        #endregion

        #region Menber methods

        /// <summary>
        /// Initialize call by Game.Componments at the start of the game.
        /// Use it to initialize any more scene content which doesnt need to be modelled or loaded.
        /// </summary>
        public override void Initialize()
        {
            // The controller is created here, before LoadContent, because LoadContent binds it to
            // the new body and Reset clears its force.
            controller = new BallController();

            base.Initialize();
        }



        /// <summary>
        /// Used to reset ball to its original position. Also clear velocity
        /// </summary>
        public void Reset()
        {
            // Reset needs body and controller, so it can only be called after LoadContent. The
            // body is taken out of the simulation while its state is rewritten and only re-enabled
            // once it sits at the start position.
            body.DisableBody();
            // Without this, the force stored by ApplyForce would still push the ball after the
            // reset.
            controller.force0 = Vector3.Zero;
            body.ClearForces();
            body.ClearVelChanged();

            //pen spot
            body.MoveTo(startPosition, Matrix.Identity);
           
            body.EnableBody();
        }

        /// <summary>
        /// Initialize call by Game.Components at the start of the game.
        /// Use it to load any more scene content in the LoadContent methode, define light and special effects.
        /// </summary>
        protected override void LoadContent()
        {
            ball = Game.Content.Load<Model>(@"Ball\football");
            ballTex = Game.Content.Load<Texture2D>(@"Ball\FootballTex");

            // The 0.01 scale is baked into every bone transform once at load, so a mesh 100 units
            // across draws 1 unit across. Draw code then only adds the world matrix.
            modelTransforms = new Matrix[ball.Bones.Count];
            ball.CopyAbsoluteBoneTransformsTo(modelTransforms);

            Matrix s = Matrix.CreateScale(0.01f);
            for (int i = 0; i < modelTransforms.Length; i++)
            {
                modelTransforms[i] *= s;
            }

            ball.CopyBoneTransformsFrom(modelTransforms);

            //this is just for display
            foreach (ModelMesh mesh in ball.Meshes)
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // The projection is copied once here. Only View is refreshed on each draw.
                    effect.Projection = cam.Projection;
                    effect.Texture = ballTex;
                    effect.TextureEnabled = true;
                    effect.EnableDefaultLighting();
                    effect.DiffuseColor = Game1.vDiffuse;
                    effect.AmbientLightColor = Game1.vAmbient;
                    effect.DirectionalLight0.Enabled = true;
                    effect.DirectionalLight0.Direction = Game1.vLightDirection;
                    effect.DirectionalLight0.DiffuseColor = Game1.vDiffuse;
                    effect.PreferPerPixelLighting = true;
                }

            //set ball collision sphere. For convenience the vertexs across are used to define the radius, which means the ball is not a perfect sphere,
            //but close enought is not notecible
            body = new Body();
            // The skin is built on the new body and the controller is attached to it. Both must
            // exist before the sphere primitive and mass are added.
            collision = new CollisionSkin(body);
            controller.Initialize(body);
            Sphere sphere = new Sphere(ball.Meshes[0].BoundingSphere.Center, ball.Meshes[0].BoundingSphere.Radius);
            collision.AddPrimitive(sphere, 7);     //type used o this body for the collision controller. is an ID referenced in a list.
            //set collision body
            body.CollisionSkin = collision;

            //set acceleration due to gravity. If gravity not applied ball will just float.
            body.ApplyGravity = true;

            // Mass properties are computed from the skin's primitives, so this must follow
            // AddPrimitive.
            SetMass(1.1f);

            // Reset puts the freshly built body on the penalty spot.
            Reset();

            base.LoadContent();
        }

        /// <summary>
        /// Used to set up ball mass for collison detection. This mass is used to simulate ball weight, dencity and shape in simulation.
        /// </summary>
        /// <param name="mass">Mass to set the body to.</param>
        /// <returns>return the centre of mass for good collison detections.</returns>
        protected Vector3 SetMass(float mass)
        {
            // Solid distribution with MassTypeEnum.Mass means the value is the total mass, not a
            // density.
            PrimitiveProperties primitiveProperties = new PrimitiveProperties(
                PrimitiveProperties.MassDistributionEnum.Solid,
                PrimitiveProperties.MassTypeEnum.Mass,
                mass);

            float junk;
            Vector3 com;
            Matrix it, itCom;

            collision.GetMassProperties(primitiveProperties, out junk, out com, out it, out itCom);

            // The inertia tensor about the centre of mass is used. The first out value becomes the
            // body mass. The returned centre of mass is not applied to the body here.
            body.BodyInertia = itCom;
            body.Mass = junk;

            return com;
        }

        /// <summary>
        /// Apply the force to body, and let the collision system take care of it.
        /// </summary>
        /// <param name="acceleration">Force to apply.</param>
        public void ApplyForce(Vector3 acceleration)
        {
            // The force is only stored on the controller. Reset sets it back to zero.
            controller.force0 = acceleration;
        }

        /// <summary>
        /// Update game component, and calculate new update matrix
        /// </summary>
        /// <param name="gameTime">frame rate timing</param>
        public override void Update(GameTime gameTime)
        {
            // A tick is 100 ns, so one second is 10,000,000 ticks. A 1/60 s frame is about 166,667
            // ticks, giving dt ≈ 0.0167.
            float dt = gameTime.ElapsedGameTime.Ticks / 10000000.0f;

            controller.UpdateController(dt);
            //update world matrix with angle and position
            world = body.CollisionSkin.GetPrimitiveLocal(0).Transform.Orientation
                                * body.Orientation 
                                * Matrix.CreateTranslation(body.Position );
            base.Update(gameTime);
        }

        /// <summary>
        /// Draw the shadow of the football ball model.
        /// </summary>
        /// <param name="shadow">The matrix to shadow the ball with.</param>
        public void DrawShadow(Matrix shadow)
        {
            //this is just for display
            foreach (ModelMesh mesh in ball.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    // Every mesh effect must be a BasicEffect; any other effect type makes this
                    // cast throw InvalidCastException.
                    BasicEffect be = (BasicEffect)effect;
                    // The shadow matrix comes after world, so it flattens the ball where it
                    // already stands. With ambient at zero and all three lights off, the mesh
                    // draws as a dark silhouette.
                    be.World = modelTransforms[mesh.ParentBone.Index] * world * shadow;
                    be.AmbientLightColor = Vector3.Zero;
                    be.Alpha = 1f;
                    be.DirectionalLight0.Enabled = false;
                    be.DirectionalLight1.Enabled = false;
                    be.DirectionalLight2.Enabled = false;
                    be.View = cam.View;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Draw the football ball model.
        /// </summary>
        public void DrawBall()
        {
            //this is just for display
            foreach (ModelMesh mesh in ball.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    BasicEffect be = (BasicEffect)effect;
                    // The effects are shared with DrawShadow, so colours, light 0 and View are set
                    // again on every call.
                    be.World = modelTransforms[mesh.ParentBone.Index] * world;
                    be.DiffuseColor = Game1.vDiffuse;
                    be.AmbientLightColor = Game1.vAmbient;
                    be.DirectionalLight0.Enabled = true;
                    be.DirectionalLight0.Direction = Game1.vLightDirection;
                    be.DirectionalLight0.DiffuseColor = Game1.vDiffuse;
                    be.PreferPerPixelLighting = true;
                    be.View = cam.View;
                }
                mesh.Draw();
            }
        }
        #endregion
        
    }
}
