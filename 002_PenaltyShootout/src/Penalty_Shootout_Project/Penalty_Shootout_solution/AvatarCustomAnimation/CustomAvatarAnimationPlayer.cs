/*
 * Plays a list of bone keyframes on an avatar skeleton, keeping one transform per bone. Setting
 * CurrentPosition, directly or through Update, rebuilds every bone transform at once, so the pose
 * always matches the position. For each bone, UpdateBoneTransforms finds the keyframes around the
 * position and Interpolate blends their scale, rotation and translation.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimation
{
    public class CustomAvatarAnimationPlayer
    {
        IList<AvatarKeyFrame> keyframes;
        /// <summary>
        /// Sized to the avatar's bone count. BoneTransforms hands out this same array, so readers
        /// see each new pose without a copy.
        /// </summary>
        Matrix[] boneTransforms = new Matrix[AvatarRenderer.BoneCount];
        TimeSpan length;
        TimeSpan currentPosition;

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, IList<AvatarKeyFrame> keyframes,
            IList<AvatarExpressionKeyFrame> expressionKeyframes)
        {
            this.length = length;
            this.keyframes = keyframes;
            // Going through the property builds the starting pose.
            CurrentPosition = TimeSpan.Zero;
        }

        public TimeSpan Length
        {
            get { return length; }
        }

        public IList<Matrix> BoneTransforms
        {
            get { return boneTransforms; }
        }

        public TimeSpan CurrentPosition
        {
            get { return currentPosition; }
            set
            {
                currentPosition = value;
                UpdateBoneTransforms();
            }
        }

        public void Update(TimeSpan elapsedTime, bool loop)
        {
            TimeSpan position = currentPosition + elapsedTime;
            if (loop)
                position = TimeSpan.FromTicks(position.Ticks % length.Ticks);
            else if (position > length)
                position = length;
            CurrentPosition = position;
        }

        // Each bone takes its transform between its last keyframe at or before the current position and its next one
        // (the keyframes are in time order); a bone without keyframes stays at rest.
        void UpdateBoneTransforms()
        {
            AvatarKeyFrame[] before = new AvatarKeyFrame[boneTransforms.Length];
            AvatarKeyFrame[] after = new AvatarKeyFrame[boneTransforms.Length];
            // Relies on the list being in time order. Each keyframe at or before the position
            // overwrites before, and after keeps only the first later keyframe for its bone.
            foreach (AvatarKeyFrame keyframe in keyframes)
            {
                if (keyframe.Time <= currentPosition)
                    before[keyframe.Bone] = keyframe;
                else if (after[keyframe.Bone] == null)
                    after[keyframe.Bone] = keyframe;
            }

            for (int i = 0; i < boneTransforms.Length; i++)
            {
                // Before a bone's first keyframe, the bone takes that keyframe's transform instead
                // of a blend from rest.
                if (before[i] == null)
                    boneTransforms[i] = after[i] == null ? Matrix.Identity : after[i].Transform;
                else if (after[i] == null)
                    boneTransforms[i] = before[i].Transform;
                else
                    boneTransforms[i] = Interpolate(before[i].Transform, after[i].Transform,
                        (float)(currentPosition - before[i].Time).Ticks / (after[i].Time - before[i].Time).Ticks);
            }
        }

        /// <summary>
        /// Blends the parts separately and rebuilds the matrix as scale, then rotation, then
        /// translation, so the rotation is blended by slerp and not entry by entry.
        /// </summary>
        static Matrix Interpolate(Matrix from, Matrix to, float amount)
        {
            Vector3 scaleFrom, scaleTo, translationFrom, translationTo;
            Quaternion rotationFrom, rotationTo;
            from.Decompose(out scaleFrom, out rotationFrom, out translationFrom);
            to.Decompose(out scaleTo, out rotationTo, out translationTo);
            return Matrix.CreateScale(Vector3.Lerp(scaleFrom, scaleTo, amount)) *
                Matrix.CreateFromQuaternion(Quaternion.Slerp(rotationFrom, rotationTo, amount)) *
                Matrix.CreateTranslation(Vector3.Lerp(translationFrom, translationTo, amount));
        }
    }
}
