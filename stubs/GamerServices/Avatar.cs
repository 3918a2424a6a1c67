// Stands in for XNA 4.0's avatar types in Microsoft.Xna.Framework.GamerServices (Xbox 360 avatars), which MonoGame
// does not have. Descriptions are random (no gamer's avatar can be fetched), the renderer draws nothing, and a preset
// animation keeps time over a fixed Length with every bone at rest.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarBodyType
    {
        Female,
        Male,
    }

    // The game only casts bone numbers (0 to BoneCount - 1).
    public enum AvatarBone
    {
    }

    // The game casts 4 (its standing pose) and plays 9, 10 and 25 once (not looped); the only other presets it plays
    // are these three, so they take those numbers.
    public enum AvatarAnimationPreset
    {
        MaleAngry = 9,
        MaleLaugh = 10,
        MaleCry = 25,
    }

    public enum AvatarRendererState
    {
        Ready,
        Unavailable,
    }

    public struct AvatarExpression
    {
    }

    public class AvatarDescription
    {
        static readonly Random random = new Random();

        private AvatarDescription(bool isValid, AvatarBodyType bodyType)
        {
            IsValid = isValid;
            BodyType = bodyType;
        }

        public bool IsValid { get; private set; }

        public AvatarBodyType BodyType { get; private set; }

        public static AvatarDescription CreateRandom()
        {
            return new AvatarDescription(true, random.Next(2) == 0 ? AvatarBodyType.Female : AvatarBodyType.Male);
        }

        // Without Xbox Live no gamer's avatar can be fetched: completes at once with a description that is not valid.
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object state)
        {
            TaskCompletionSource<AvatarDescription> source = new TaskCompletionSource<AvatarDescription>(state);
            source.SetResult(new AvatarDescription(false, AvatarBodyType.Male));
            if (callback != null)
                callback(source.Task);
            return source.Task;
        }

        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return ((Task<AvatarDescription>)result).Result;
        }
    }

    public class AvatarRenderer : IDisposable
    {
        public const int BoneCount = 71;

        static readonly ReadOnlyCollection<Matrix> bindPose = new ReadOnlyCollection<Matrix>(RestPose());
        static readonly ReadOnlyCollection<int> parentBones = new ReadOnlyCollection<int>(ParentTree());

        internal static Matrix[] RestPose()
        {
            Matrix[] bones = new Matrix[BoneCount];
            for (int i = 0; i < BoneCount; i++) bones[i] = Matrix.Identity;
            return bones;
        }

        static int[] ParentTree()
        {
            int[] parents = new int[BoneCount];
            parents[0] = -1;
            return parents;
        }

        public AvatarRenderer(AvatarDescription description)
        {
        }

        public AvatarRenderer(AvatarDescription description, bool useLoadingEffect)
        {
        }

        public AvatarRendererState State
        {
            // State is always Ready in this stub, whereas XNA's renderer reports Loading until the
            // avatar has loaded.
            get { return AvatarRendererState.Ready; }
        }

        public ReadOnlyCollection<Matrix> BindPose
        {
            get { return bindPose; }
        }

        public ReadOnlyCollection<int> ParentBones
        {
            get { return parentBones; }
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public Vector3 LightColor { get; set; }
        public Vector3 LightDirection { get; set; }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }

        // It holds nothing to release
        public void Dispose()
        {
        }
    }

    public class AvatarAnimation
    {
        static readonly ReadOnlyCollection<Matrix> restPose = new ReadOnlyCollection<Matrix>(AvatarRenderer.RestPose());

        public AvatarAnimation(AvatarAnimationPreset animationPreset)
        {
            Length = TimeSpan.FromSeconds(2);
        }

        public TimeSpan Length { get; private set; }

        public TimeSpan CurrentPosition { get; set; }

        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return restPose; }
        }

        public AvatarExpression Expression
        {
            get { return new AvatarExpression(); }
        }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            CurrentPosition += elapsedAnimationTime;
            if (CurrentPosition >= Length)
                CurrentPosition = loop ? TimeSpan.FromTicks(CurrentPosition.Ticks % Length.Ticks) : Length;
        }
    }
}
