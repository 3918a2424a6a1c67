/*
 * Runs one avatar on the pitch as either a penalty taker or a goalkeeper. It loads an avatar
 * appearance and renderer, plays either a built-in preset animation or one of the custom clips
 * named in anims, and draws the pose through a world matrix rebuilt each Update from position and
 * rotation. Update checks the renderer, rebuilds world, runs the mode step, then advances the
 * animation and recomputes bone world matrices. Shoot, Strafe and Dive start custom clips by
 * setting animationIndex, and when a clip ends UpdateAnimation moves the avatar to where the clip
 * left it and returns to the preset. The custom clip players and keeper hit boxes are static, so
 * every instance shares them.
 */
using System;
using System.Collections.Generic;
using JigLibX.Physics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using CustomAvatarAnimation;
using JigLibX.Geometry;
using Microsoft.Xna.Framework.Input;
using Tournament;


namespace PenaltyShootout
{
    public class Avatar : DrawableGameComponent
    {
        /// <summary>
        /// Clip players shared by every Avatar and indexed like anims; PreLoadAnim fills a slot
        /// once, and Shoot, Strafe and Dive index their slot without a null check, so it must be
        /// loaded first.
        /// </summary>
        static CustomAvatarAnimationPlayer[] customAnimations = new CustomAvatarAnimationPlayer[8];

        public bool IsLoaded
        {
            // A renderer can exist while it is still loading, so a non-null renderer alone is not
            // enough.
            get { return renderer != null && renderer.State == AvatarRendererState.Ready; }
        }


        /// <summary>
        /// Set by Dive and cleared on landing or on a mode change; while it is set and the keeper
        /// is falling, GoalKeeperUpdate derives the blend factor t.
        /// </summary>
        bool isDiving = false;
        BallController controller;
        Body body;
        JigLibX.Collision.CollisionSkin collision;

        Vector3 position;
        Matrix rotation;
        float startAngle;
        float destAngle;
        /// <summary>
        /// Velocity that GoalKeeperUpdate integrates into position, pulls down by gravity and damps
        /// each frame; zeroed on every mode change.
        /// </summary>
        Vector3 divingSpeed;
        /// <summary>
        /// Lowest Y the keeper may reach; GoalKeeperUpdate clamps position to it.
        /// </summary>
        float divingFloorHeight;
        /// <summary>
        /// When true, world scales X by -1, so the same dive clip serves the opposite side.
        /// </summary>
        bool mirrorAnim = false;

        Matrix world;
        AvatarDescription description;
        AvatarRenderer renderer;
        AvatarAnimation animation;
        AvatarAnimationPreset preset;
        ContentManager content;
        Camera cam;
        int playerIndex;
        /// <summary>
        /// One world matrix per bone, indexed by bone number and refreshed by BonesToWorldSpace;
        /// read for the keeper hit boxes and for the position at the end of a clip.
        /// </summary>
        List<Matrix> bonesWorldSpace;

        /// <summary>
        /// Keeper hit boxes keyed by bone index, built once by the first Initialize and shared by
        /// all avatars.
        /// </summary>
        static Dictionary<int, Body> dictBodies = null;
        static Dictionary<int, JigLibX.Collision.CollisionSkin> dictCollisions =  null;

        /// <summary>
        /// Puts the body back at world's translation with no rotation and clears its forces, its
        /// velocity changes and the controller's force; the move happens while the body is
        /// disabled.
        /// </summary>
        public void Reset()
        {
            
            body.DisableBody();
            controller.force0 = Vector3.Zero;
            body.ClearForces();
            body.ClearVelChanged();
            body.MoveTo(world.Translation, Matrix.Identity);
            body.EnableBody();
        }


        public enum Mode
        {
            Idle,
            Shooting,
            Goalkeeper,
        }

        Mode currentMode = Mode.Idle;
        /// <summary>
        /// Setting the mode clears rotation, dive speed, mirroring, any custom clip and the dive
        /// flag before the mode setup runs, so a switch never carries over a half-played kick or
        /// dive; Idle gets only this reset.
        /// </summary>
        public Mode CurrentMode
        {
            get { return currentMode; }
            set
            {
                currentMode = value;
                rotation = Matrix.Identity;
                divingSpeed = Vector3.Zero;
                mirrorAnim = false;
                animationIndex = -1;
                isDiving = false;
                switch (value)
                {
                    case Mode.Shooting:
                        SetupShooting();
                        break;
                    case Mode.Goalkeeper:
                        SetupKeeper();
                        break;
                }
            }
        }

        /// <summary>
        /// Fixed pitch positions: the keeper's line, the kick spot used by Shoot, and the run-up
        /// start used by SetupShooting.
        /// </summary>
        readonly Vector3 KeeperPosition = new Vector3(0, 0.02f, -48.7f);
        readonly Vector3 ShootingPosition = new Vector3(0, .02f, -38.65f);
        readonly Vector3 RunUpPosition = new Vector3(-0.5394103f, .012521515f, -37.0596f);

        /// <summary>
        /// A half turn about Y faces the keeper the other way from the kicker. The body moves to
        /// world's current translation; world itself is rebuilt from the new position on the next
        /// Update.
        /// </summary>
        private void SetupKeeper()
        {
            rotation = Matrix.CreateRotationY(MathHelper.Pi);
            position = KeeperPosition;
            body.DisableBody();
            body.MoveTo(world.Translation, Matrix.CreateRotationY(MathHelper.Pi));
            body.EnableBody();
            
            divingFloorHeight = .02f;
            startAngle = 0;
        }

        private void SetupShooting()
        {
            position = RunUpPosition;
            rotation = Matrix.Identity;
            startAngle = 0;
        }

        /// <summary>
        /// Set by Shoot and applied once by ShootingUpdate at contact, then zeroed so it is not
        /// applied twice.
        /// </summary>
        private Vector3 ballForceToApply = Vector3.Zero;
        /// <summary>
        /// Slot of the custom clip now playing, or -1 while the preset animation plays.
        /// </summary>
        int animationIndex = -1;
        string[] anims = { "Avatar\\Shoot2", "Avatar\\Strafe Left", "Avatar\\Strafe Right", "Avatar\\dive", "Avatar\\diveLeft", "Avatar\\diveLeftHigh", "Avatar\\pick up" };



        /// <summary>
        /// One preset animation per preset for this instance; GetAnimationPreset rewinds the cached
        /// one each time it is fetched.
        /// </summary>
        Dictionary<AvatarAnimationPreset, AvatarAnimation> dictAnims = new Dictionary<AvatarAnimationPreset, AvatarAnimation>();
        /// <summary>
        /// Changes the preset and restarts it from the beginning.
        /// </summary>
        public void SetPresetAnimation(AvatarAnimationPreset val)
        {
            preset = val;
            animation = GetAnimationPreset(preset);
        }


        // Ball to hit
        Ball ball;
        bool isHomeTeam = false;

        /// <summary>
        /// Only stores references; physics, clips and the renderer are built later in Initialize,
        /// LoadContent and ReloadAvatar.
        /// </summary>
        public Avatar(Game game, Camera camera, int index, Ball theBall, bool isHomeTeam)
            : base(game)
        {
            cam = camera;
            playerIndex = index;
            ball = theBall;
            this.isHomeTeam = isHomeTeam;
        }


        /// <summary>
        /// Takes effect when Update rebuilds world; the physics body does not move.
        /// </summary>
        public void MoveAvatar(Vector3 pos, Matrix rot)
        {
            position = pos;
            rotation = rot;
        }


        public override void Initialize()
        {
            // One identity matrix per bone, so BonesToWorldSpace can assign by index.
            bonesWorldSpace = new List<Matrix>(AvatarRenderer.BoneCount);
            for (int i = 0; i < AvatarRenderer.BoneCount; i++) bonesWorldSpace.Add(Matrix.Identity);

            // Only the first avatar to initialise builds the keeper hit boxes; later instances
            // reuse them.
            if (dictBodies == null)
            {
                dictBodies = new Dictionary<int, Body>();
                dictCollisions = new Dictionary<int, JigLibX.Collision.CollisionSkin>();

                AddKeeperPhysics((AvatarBone)5);
                AddKeeperPhysics((AvatarBone)1);
                AddKeeperPhysics((AvatarBone)25);
                AddKeeperPhysics((AvatarBone)28);
                AddKeeperPhysics((AvatarBone)11);
                AddKeeperPhysics((AvatarBone)15);
                AddKeeperPhysics((AvatarBone)19);
            }

            // base.Initialize calls LoadContent, which binds the controller to the body, so the
            // controller has to exist first.
            controller = new BallController();
            base.Initialize();
        }


        /// <summary>
        /// Loads the clip through this avatar's content manager into the shared slot only if no
        /// avatar has loaded it yet; content exists only after LoadContent.
        /// </summary>
        public void PreLoadAnim(int item)
        {
            if (customAnimations[item] == null)
            {
                CustomAvatarAnimationData animData = content.Load<CustomAvatarAnimationData>(anims[item]);
                customAnimations[item] = new CustomAvatarAnimationPlayer(animData.Name, animData.Length, animData.Keyframes, animData.ExpressionKeyframes);
            }
        }

        /// <summary>
        /// Builds this avatar's own body: a 0.2 x 1.0 x 0.2 box of mass 5 with gravity. It is set
        /// not to collide with any keeper hit box, in both directions, and is left disabled.
        /// </summary>
        protected override void LoadContent()
        {
            content = new ContentManager(Game.Content.ServiceProvider, Game.Content.RootDirectory);
           
            body = new Body();
            collision = new JigLibX.Collision.CollisionSkin(body);

            controller.Initialize(body);
            Box box = new Box(world.Translation, Matrix.Identity, new Vector3(.2f, 1.0f, .2f));
            collision.AddPrimitive(box, (int)(JigLibX.Collision.MaterialTable.MaterialID.NotBouncyRough));
            body.CollisionSkin = collision;
            body.ApplyGravity = true;
            SetMass(5.0f);
            
            // Creates and caches this preset ahead of use; the returned animation is not kept
            // here.
            GetAnimationPreset((AvatarAnimationPreset)4);

            Reset();

            // Each skin keeps its own NonCollidables list, so both sides are added.
            foreach (KeyValuePair<int, Body> b in dictBodies)
            {
                collision.NonCollidables.Add(b.Value.CollisionSkin);
                b.Value.CollisionSkin.NonCollidables.Add(collision);
            }
            body.DisableBody();
            

            base.LoadContent();


        }

        protected override void UnloadContent()
        {
            content.Unload();
            base.UnloadContent();
        }

        /// <summary>
        /// Treats the skin's primitives as a solid of the given total mass and applies the derived
        /// mass and inertia about the centre of mass; the centre returned is not used by
        /// LoadContent.
        /// </summary>
        protected Vector3 SetMass(float mass)
        {
            JigLibX.Geometry.PrimitiveProperties primitiveProperties =
               new JigLibX.Geometry.PrimitiveProperties(
               JigLibX.Geometry.PrimitiveProperties.MassDistributionEnum.Solid,
               JigLibX.Geometry.PrimitiveProperties.MassTypeEnum.Mass, mass);

            float m;
            Vector3 com;
            Matrix it, itCoM;

            collision.GetMassProperties(primitiveProperties, out m, out com, out it, out itCoM);

            body.BodyInertia = itCoM;
            body.Mass = m;
            return com;
        }


        /// <summary>
        /// Builds each bone's world matrix as its animation transform, then its bind pose, then its
        /// parent's world matrix, or the renderer's World for a root bone. One pass only works if
        /// every parent index comes before its children, so boneToUpdate[parent] is already
        /// current. Returns without change when animation is null.
        /// </summary>
        static void BonesToWorldSpace(AvatarRenderer renderer, AvatarAnimation animation, List<Matrix> boneToUpdate)
        {
            if (animation == null) return;

            IList<Matrix> bindPose = renderer.BindPose;
            IList<Matrix> boneTransforms = animation.BoneTransforms;
            IList<int> parentBones = renderer.ParentBones;

            for (int i = 0; i < AvatarRenderer.BoneCount; i++)
            {
                int parent = parentBones[i];
                Matrix world = (parent == -1) ? renderer.World : boneToUpdate[parent];
                boneToUpdate[i] = Matrix.Multiply(Matrix.Multiply(boneTransforms[i], bindPose[i]), world);
            }
        }

        /// <summary>
        /// The same composition for a custom clip player; this overload has no null check, so
        /// callers use it only while a clip is active.
        /// </summary>
        static void BonesToWorldSpace(AvatarRenderer renderer, CustomAvatarAnimationPlayer animation, List<Matrix> boneToUpdate)
        {
            IList<Matrix> bindPose = renderer.BindPose;
            IList<Matrix> boneTransforms = animation.BoneTransforms;
            IList<int> parentBones = renderer.ParentBones;

            for (int i = 0; i < AvatarRenderer.BoneCount; i++)
            {
                int parent = parentBones[i];
                Matrix world = (parent == -1) ? renderer.World : boneToUpdate[parent];
                boneToUpdate[i] = Matrix.Multiply(Matrix.Multiply(boneTransforms[i], bindPose[i]), world);
            }
        }



        /// <summary>
        /// Returns the cached animation for a preset, creating it on first request, and rewinds it
        /// to zero on every call, so each fetch restarts it.
        /// </summary>
        AvatarAnimation GetAnimationPreset(AvatarAnimationPreset val)
        {
            lock (dictAnims)
            {
                if (!dictAnims.ContainsKey(val))
                {
                    dictAnims[val] = new AvatarAnimation(val);
                }
                dictAnims[val].CurrentPosition = TimeSpan.Zero;
                return dictAnims[val];
            }
        }

        /// <summary>
        /// With index -1, or no gamer signed in at that index, it builds a random avatar at once,
        /// disposing any old renderer, and returns its real body type; the -1 test runs first, so
        /// SignedInGamers is never indexed with -1. Otherwise it starts an asynchronous fetch,
        /// returns Male before the real body type is known, and leaves LoadGamerAvatar to create
        /// the renderer.
        /// </summary>
        public AvatarBodyType ReloadAvatar(int index)
        {
            if (index == -1 || Gamer.SignedInGamers[(PlayerIndex)index] == null)
            {
                description = AvatarDescription.CreateRandom();
                if (renderer != null)
                    renderer.Dispose();
                renderer = new AvatarRenderer(description);
                playerIndex = index;
                animation = GetAnimationPreset(preset);
                return description.BodyType;
            }
            else
            {
                AvatarDescription.BeginGetFromGamer(Gamer.SignedInGamers[(PlayerIndex)index],
                     new AsyncCallback(LoadGamerAvatar), null);
                playerIndex = index;
                return AvatarBodyType.Male;
            }
        }

        /// <summary>
        /// Completion of the gamer fetch: uses the gamer's description when it is valid and a
        /// random one otherwise, then rewinds the preset animation.
        /// </summary>
        void LoadGamerAvatar(IAsyncResult result)
        {
            description = AvatarDescription.EndGetFromGamer(result);
            if (description.IsValid)
            {
                renderer = new AvatarRenderer(description);
            }
            else
            {
                renderer = new AvatarRenderer(AvatarDescription.CreateRandom(), true);
            }
            animation = GetAnimationPreset(preset);
        }

       
        /// <summary>
        /// Runs each Update. With no renderer and a player index set, it starts the gamer fetch
        /// again and falls back to a random avatar if that call throws. A renderer that reports
        /// Unavailable is rebuilt through ReloadAvatar.
        /// </summary>
        void CheckAvatarLoaded()
        {
            if (renderer == null && playerIndex != -1)
            {
                try
                {
                    AvatarDescription.BeginGetFromGamer(Gamer.SignedInGamers[(PlayerIndex)playerIndex],
                            new AsyncCallback(LoadGamerAvatar), null);
                    animation = GetAnimationPreset(preset);
                }
                catch
                {
                    renderer = new AvatarRenderer(AvatarDescription.CreateRandom(), true);
                }
            }

            if (renderer != null && renderer.State == AvatarRendererState.Unavailable)
            {
                ReloadAvatar(playerIndex);
            }
        }


        private void UpdateAnimation(GameTime gameTime)
        {
            if (animationIndex != -1)
            {
                // Once a clip has played its full length, the avatar takes bone 21's translation
                // as its new position, so the next frame starts where the clip left the body; for
                // each clip except the kick in slot 0, Z goes back to the keeper line. It then
                // falls back to the preset and rebuilds world at once.
                if (customAnimations[animationIndex].CurrentPosition >= customAnimations[animationIndex].Length)
                {
                    position = bonesWorldSpace[21].Translation; 
                    if (animationIndex != 0)
                        position.Z = KeeperPosition.Z; 
                    animationIndex = -1;
                    preset = (AvatarAnimationPreset)4;
                    animation = GetAnimationPreset(preset);
                    world = rotation * Matrix.CreateTranslation(position);
                    
                }
                else
                {
                    customAnimations[animationIndex].Update(gameTime.ElapsedGameTime, false);
                }
                // animationIndex is tested again because the block above may have just ended the
                // clip.
                if (renderer != null && animationIndex != -1 && renderer.State == AvatarRendererState.Ready)
                {
                    BonesToWorldSpace(renderer, customAnimations[animationIndex], bonesWorldSpace);
                }
                return;
            }

            // The second argument makes the preset loop, except presets 9, 25 and 10, which play
            // once.
            if (animation != null)
                animation.Update(gameTime.ElapsedGameTime, preset != (AvatarAnimationPreset)9 && preset != (AvatarAnimationPreset)25 && preset != (AvatarAnimationPreset)10);
            if (renderer != null && renderer.State == AvatarRendererState.Ready)
            {
                BonesToWorldSpace(renderer, animation, bonesWorldSpace);
            }
        }

       

        /// <summary>
        /// Adds an immovable 0.3 x 0.3 x 0.5 box, offset -0.25 along local Z, for one bone and
        /// registers it with the current collision system; Dictionary.Add throws if the same bone
        /// is added twice.
        /// </summary>
        void AddKeeperPhysics(AvatarBone bone)
        {
            int index = (int)bone;
            dictBodies.Add(index, new Body());
            dictCollisions.Add(index, new JigLibX.Collision.CollisionSkin(dictBodies[index]));

            Box box = new Box(new Vector3(0.0f, 0.0f, -0.25f), Matrix.Identity, new Vector3(0.3f, 0.3f, 0.5f));
            dictCollisions[index].AddPrimitive(box, (int)(JigLibX.Collision.MaterialTable.MaterialID.NormalSmooth));
            dictBodies[index].CollisionSkin = dictCollisions[index];
            dictBodies[index].EnableBody();
            dictBodies[index].Immovable = true;
            JigLibX.Physics.PhysicsSystem.CurrentPhysicsSystem.CollisionSystem.AddCollisionSkin(dictCollisions[index]);
        }

        /// <summary>
        /// Moves each hit box to its bone's translation with identity orientation, disabled during
        /// the move and marked inactive.
        /// </summary>
        void UpdateKeeperPhysics()
        {
            foreach (KeyValuePair<int, Body> b in dictBodies)
            {
                b.Value.DisableBody();
                b.Value.MoveTo(bonesWorldSpace[b.Key].Translation, Matrix.Identity);
                b.Value.SetInactive();
                b.Value.EnableBody();
            }
        }
     
        /// <summary>
        /// Puts the kicker on the spot, restarts the kick clip in slot 0, stores the force and
        /// enables the ball's body; ShootingUpdate applies the force later.
        /// </summary>
        public void Shoot(Vector3 force)
        {
            position = ShootingPosition; 
            animationIndex = 0;
            customAnimations[animationIndex].CurrentPosition = TimeSpan.Zero;
            ballForceToApply = force;
            ball.PhysicsBody.EnableBody();
        }

        void ShootingUpdate(GameTime gameTime)
        {
            // Contact comes when the kick clip is within 1220 ms of its end, and the non-zero test
            // makes it fire once per kick. The sound depends on Z: above -7.5 is soft, above -10
            // is normal, anything lower is hard, so Z = -8 plays Footballkick and Z = -12 plays
            // BallKickHard.
            if (animationIndex == 0 && ballForceToApply.Length() != 0 && customAnimations[0].CurrentPosition >= customAnimations[0].Length - TimeSpan.FromMilliseconds(1220))
            {
                if (ballForceToApply.Z > -7.5f)
                    SoundManager.instance.PlaySound("BallKickSoft");
                else
                    if (ballForceToApply.Z > -10)
                        SoundManager.instance.PlaySound("Footballkick");
                    else
                        SoundManager.instance.PlaySound("BallKickHard");

                ball.ApplyForce(ballForceToApply);
                ballForceToApply = Vector3.Zero;
            }
        }


        /// <summary>
        /// Ignored during a kick or dive. For idle or strafing avatars the X shift always applies;
        /// strafeAnim -1 picks clip 1 and 1 picks clip 2, but a clip restarts only when none is
        /// playing or the current one is at zero, so repeated calls do not restart it every frame.
        /// Any other strafeAnim value moves the avatar without animating it.
        /// </summary>
        public void Strafe(float distance, int strafeAnim)
        {
            if (animationIndex != -1 && animationIndex != 1 && animationIndex != 2)
                return;

            position.X += distance;

            if (strafeAnim == -1  )
            {
                if (animationIndex == -1 || customAnimations[animationIndex].CurrentPosition == TimeSpan.Zero)
                {
                    animationIndex = 1;
                    customAnimations[animationIndex].CurrentPosition = TimeSpan.Zero;
                }
                return;
            }
            if (strafeAnim == 1 )
            {
                if (animationIndex == -1 || customAnimations[animationIndex].CurrentPosition == TimeSpan.Zero)
                {

                    animationIndex = 2;
                    customAnimations[animationIndex].CurrentPosition = TimeSpan.Zero;
                }
                return;
            }
        }

        public void Dive(Vector2 direction)
        {
            if (animationIndex != -1 && animationIndex != 1 && animationIndex != 2)
                return;

            // X is read as side and Y as height; for example, (-1, 0) gives atan2(1, 1) = pi/4. A
            // NaN component makes the angle NaN, and the dive is then skipped.
            float newAngle = (float)Math.Atan2(-direction.X, direction.Y + 1);

            if (float.IsNaN(newAngle))
                return;
           
            startAngle = newAngle;

            // Past 0.1 either way it is a side dive: the high clip when Y > 0.5, otherwise the low
            // one, mirrored for the positive side. Between -0.1 and 0.1 it is the straight dive on
            // clip 3.
            if (direction.X < -0.1f)
            {
                destAngle = MathHelper.PiOver2;
                divingFloorHeight = .02f;
                if (direction.Y > 0.5f)
                {
                    animationIndex = 5;
                    
                }
                else
                {
                    animationIndex = 4;
                    
                }
                mirrorAnim = false;
            }
            else if (direction.X > 0.1f)
            {
                destAngle = 0;
                divingFloorHeight = .02f;
                if (direction.Y > 0.5f)
                {
                    animationIndex = 5;
                }
                else
                {

                    animationIndex = 4;
                }
                mirrorAnim = true;
            }
            else
            {
                destAngle = 0;
                divingFloorHeight = .02f;
                animationIndex = 3;
                mirrorAnim = false;
            }

            customAnimations[animationIndex].CurrentPosition = TimeSpan.FromMilliseconds(1);
            isDiving = true;

        }

        void GoalKeeperUpdate(GameTime gameTime)
        {
            if (renderer != null)
            {

                // Ticks are 100 ns each, so a 60 Hz frame of 166,667 ticks gives about 0.0167 s.
                float tdelta = (float)gameTime.ElapsedGameTime.Ticks / 10000000f;
                // On the straight dive, movement waits until the clip passes 0.1 s. Otherwise each
                // frame moves by divingSpeed, takes 15 units/s^2 of gravity off its Y, and damps
                // the whole velocity by 5%.
                if (animationIndex != 3 || customAnimations[animationIndex].CurrentPosition.TotalSeconds > 0.1f)
                {
                    position += divingSpeed * tdelta;
                    divingSpeed.Y -= 15.0f * tdelta;
                    divingSpeed *= 0.95f;
                }

                float t = 0.0f;
                // t rises from 0 to 1 as downward speed reaches 6; a Y speed of -3 gives 0.5.
                if (divingSpeed.Y <= 0.0f && isDiving)
                    t = MathHelper.Clamp(-divingSpeed.Y / 6, 0.0f, 1.0f);

                // The floor clamps position, and the dive ends only while falling with sideways
                // speed under 0.01.
                if (position.Y < divingFloorHeight)
                {
                    position.Y = divingFloorHeight;
                    if (divingSpeed.Y < 0 && Math.Abs(divingSpeed.X) < 0.01f)
                    {
                        isDiving = false;
                        startAngle = 0;
                    }
                }

                MathHelper.SmoothStep(startAngle, destAngle, t);

                // Uses the bones from the previous UpdateAnimation, because Update runs this step
                // before that one.
                UpdateKeeperPhysics();
            }
        }

        /// <summary>
        /// Order matters: world is built from the position left by the last frame, then the mode
        /// step moves things, then the bones are recomputed from the advanced pose.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            CheckAvatarLoaded();

            if (renderer != null)
            {
                if (mirrorAnim)
                {
                    // The scale comes first, so the flip happens in model space before rotation
                    // and translation.
                    world = Matrix.CreateScale(new Vector3(-1, 1, 1)) * rotation * Matrix.CreateTranslation(position); 
                }
                else
                {
                    world = rotation * Matrix.CreateTranslation(position);
                }
            }

            switch (currentMode)
            {
                case Mode.Shooting:
                    ShootingUpdate(gameTime);
                    break;
                case Mode.Goalkeeper:
                    GoalKeeperUpdate(gameTime);
                    break;
            }
            UpdateAnimation(gameTime);

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the same pose flattened by shadowMatrix after world, with negative light colours
        /// and no light direction so it renders dark. The expression always comes from the preset
        /// animation, even during a custom clip.
        /// </summary>
        public void DrawShadow(Matrix shadowMatrix)
        {
            if (renderer != null)
            {
                renderer.World = world * shadowMatrix;
                renderer.View = cam.View;
                renderer.Projection = cam.Projection;
                renderer.AmbientLightColor = -10 * Vector3.One;
                renderer.LightColor = -10 * Vector3.One;
                renderer.LightDirection = Vector3.Zero;

                if (animationIndex == -1)
                    renderer.Draw(animation.BoneTransforms, animation.Expression);
                else
                    renderer.Draw(customAnimations[animationIndex].BoneTransforms, animation.Expression);
            }
        }

        /// <summary>
        /// Uses the caller's view but the camera's projection and the scene lights kept on Game1;
        /// nothing is drawn until a preset animation exists.
        /// </summary>
        public void DrawAvatar(Matrix view)
        {
            if (renderer != null)
            {
                renderer.World = world;

                renderer.View = view;
                renderer.Projection = cam.Projection;
                renderer.AmbientLightColor = Game1.vAmbient;
                renderer.LightColor = Game1.vDiffuse;
                renderer.LightDirection = Game1.vLightDirection;
                if (animation != null)
                {
                    if (animationIndex == -1)
                    {
                        renderer.Draw(animation.BoneTransforms, animation.Expression);
                    }
                    else
                    {
                        renderer.Draw(customAnimations[animationIndex].BoneTransforms, animation.Expression);
                    }
                }
            }
        }


        public int PlayerID
        {
            get { return playerIndex; }
        }
    }
}
