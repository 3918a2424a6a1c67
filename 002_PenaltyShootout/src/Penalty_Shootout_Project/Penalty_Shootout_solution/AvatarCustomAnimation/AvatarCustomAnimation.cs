/*
 * Holds one keyframe of a custom avatar animation (a bone index, the time it applies and that
 * bone's transform), in properties the XNA content serializer reads and writes despite their
 * private setters.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace CustomAvatarAnimation
{
    public class AvatarKeyFrame
    {
        [ContentSerializer]
        public int Bone
        {
            get;
            private set;
        }

        [ContentSerializer]
        public TimeSpan Time
        {
            get;
            private set;
        }

        [ContentSerializer]
        public Matrix Transform
        {
            get;
            private set;
        }

        /// <summary>
        /// Parameterless constructor for the content serializer to create instances when loading.
        /// </summary>
        private AvatarKeyFrame() { }

        public AvatarKeyFrame(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }
    }
}
