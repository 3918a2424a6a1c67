using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Lutas;

namespace PenaltyShootout
{
    /// <summary>
    /// object storing camera view and movement
    /// </summary>
    public class Camera : DrawableGameComponent, Lutas.ICamera2D
    {
        #region Constants
        /// <summary>
        /// Speed to transition camera
        /// </summary>
        private const float rotationSpeed = 2.5f;
        /// <summary>
        /// moveSpeed also sets the transition rate in Update: step grows by 100 × dt × 0.01 = dt
        /// per frame, so a move takes about one second.
        /// </summary>
        private const float moveSpeed = 100f;
        #endregion

        #region Variables
        /// <summary>
        /// camera roration
        /// </summary>
        float leftrightRot;
        /// <summary>
        /// camera destination position target.
        /// </summary>
        Vector3 cameraDestPosition;
        /// <summary>
        /// camera destination rotation
        /// </summary>
        float leftrightRotDest;
        /// <summary>
        /// camera destination y rotation
        /// </summary>
        float updownRotDest;
        /// <summary>
        /// camera rotation in y
        /// </summary>
        float updownRot = 0.125f;

        /// <summary>
        /// last thumbstick position to determine how much to rotate
        /// </summary>
        private Vector2 previousThumbStick = Vector2.Zero;

        /// <summary>
        /// view matrix
        /// </summary>
        private Matrix viewMatrix;
        /// <summary>
        /// projection matrix
        /// </summary>
        private Matrix projectionMatrix;

        /// <summary>
        /// Current camera position.
        /// </summary>
        protected Vector3 cameraPosition = new Vector3(0.6f, 3.8f, -31.13f);

        /// <summary>
        /// camera rotation matrix - how to look at the center.
        /// </summary>
        private Matrix cameraRotation;

        /// <summary>
        /// Near and far clip plane settings.
        /// </summary>
        private static float nearClip = 1.0f, farClip = 20000.0f;

        /// <summary>
        /// Final 'target/look at' position for camera - is built in update view to match rotation.
        /// </summary>
        Vector3 cameraFinalTarget;
        #endregion
        #region Properties

        /// <summary>
        /// current camera view
        /// </summary>
        public Matrix View
        {
            get { return viewMatrix; }
        }

        /// <summary>
        /// camera projection
        /// </summary>
        public Matrix Projection
        {
            get { return projectionMatrix; }
        }

        /// <summary>
        /// Return current camera position.
        /// </summary>
        public Vector3 Position
        {
            get { return cameraPosition; }
        }

        /// <summary>
        /// Return final camera target position.
        /// </summary>
        public Vector3 Target
        {
            get { return cameraFinalTarget; }
        }

        /// <summary>
        /// return current rotation in a matrix
        /// </summary>
        public Matrix Rotation
        {
            get { return cameraRotation; }
        }

        #endregion
        #region Methods

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="game">parent game</param>
        public Camera(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Initialize camera view matricies
        /// </summary>
        public override void Initialize()
        {
            //get view window size with correct aspect ratio
            UpdateViewMatrix();
            // The width is cast to float to avoid integer division; 1280×720 gives 1.78.
            Viewport vp = base.Game.GraphicsDevice.Viewport;
            float aspectRatio = vp.Width / (float)vp.Height;

            //create camera transform
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(45.0f), aspectRatio,
                nearClip, farClip);

            base.Initialize();
        }

        /// <summary>
        /// start moving the camera towards a new position and rotation
        /// </summary>
        /// <param name="pos">destination position</param>
        /// <param name="leftRightRotation">destination left/right rotation</param>
        /// <param name="upDownRotation">destination up/down rotation</param>
        public void MoveCamera(Vector3 pos, float leftRightRotation, float upDownRotation)
        {
            // Interpolation starts from cameraPosition, updownRot and leftrightRot. These only
            // change when a transition completes, so a call made mid-move starts again from the
            // last completed pose.
            updownRotDest = upDownRotation;
            leftrightRotDest = leftRightRotation;
            cameraDestPosition = pos;
            step = 0;
        }

        /// <summary>
        /// move camera position
        /// </summary>
        /// <param name="vectorToAdd"></param>
        private void AddToCameraPosition(Vector3 vectorToAdd)
        {
            // The offset is rotated into camera space and scaled by moveSpeed, so (0,0,-0.01)
            // moves 1 unit along the view direction.
            Vector3 rotatedVector = Vector3.Transform(vectorToAdd, cameraRotation);
            cameraPosition += moveSpeed * rotatedVector;
            UpdateViewMatrix();

        }

        /// <summary>
        /// update veiw matrix for current camera position.
        /// </summary>
        private void UpdateViewMatrix()
        {

            // SmoothStep eases in and out between the stored and destination values. At step 0.5
            // the result is exactly halfway.
            float updownRotSm = MathHelper.SmoothStep(updownRot, updownRotDest, step);
            float leftrightRotSm = MathHelper.SmoothStep(leftrightRot, leftrightRotDest, step);

            // Pitch about X is applied before yaw about Y.
            cameraRotation = Matrix.CreateRotationX(updownRotSm) *
                             Matrix.CreateRotationY(leftrightRotSm);

            // The unrotated camera looks down -Z with +Y up. Both vectors are turned by the same
            // rotation so they stay perpendicular.
            Vector3 cameraOriginalTarget = new Vector3(0, 0, -1);
            Vector3 cameraOriginalUp = new Vector3(0, 1, 0);

            Vector3 cameraRotatedTarget = Vector3.Transform(cameraOriginalTarget,cameraRotation);
            Vector3 cameraPositionSm = Vector3.SmoothStep(cameraPosition, cameraDestPosition, step);
            cameraFinalTarget = cameraPositionSm + cameraRotatedTarget;

            Vector3 cameraRotatedUpVector = Vector3.Transform(cameraOriginalUp, cameraRotation);

            viewMatrix = Matrix.CreateLookAt(cameraPositionSm, cameraFinalTarget,
                cameraRotatedUpVector);
        }

        /// <summary>
        /// incrumental step for camera movement
        /// </summary>
        private float step;

        /// <summary>
        /// Called by game.componments to update current frame, has frame timing used to calculate speed if it needs to be.
        /// </summary>
        /// <param name="gameTime">frame rate timer</param>
        public override void Update(GameTime gameTime)
        {
            float time = (float)gameTime.ElapsedGameTime.TotalMilliseconds/1000f;


            // Once step passes 1, the destination becomes the new starting pose and step stays at
            // 1. The view then holds still until the next MoveCamera.
            if (step > 1f)
            {
                step = 1;
                cameraPosition = cameraDestPosition;
                updownRot = updownRotDest;
                leftrightRot = leftrightRotDest; 
            }
            else
            {
                step += moveSpeed * time * 0.01f;
            }

            UpdateViewMatrix();

            base.Update(gameTime);
        }

        #region ICamera2D Members

        public int GetX()
        {
           // The camera reports a fixed 2D offset of zero on both axes.
           return 0;
        }

        public int GetY()
        {
            return 0;
        }
        #endregion
        #endregion
    }

}
