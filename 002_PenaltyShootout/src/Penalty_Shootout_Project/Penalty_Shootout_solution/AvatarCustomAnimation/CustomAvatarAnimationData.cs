/*
 * Carries an avatar animation as loaded from content: its name, length, bone keyframes and
 * expression keyframes. The ContentSerializer attributes let the reflective reader fill the
 * private setters in the order the properties are declared.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace CustomAvatarAnimation
{
    public class CustomAvatarAnimationData
    {
        [ContentSerializer]
        public string Name
        {
            get;
            private set;
        }

        [ContentSerializer]
        public TimeSpan Length
        {
            get;
            private set;
        }

        [ContentSerializer]
        public List<AvatarKeyFrame> Keyframes
        {
            get;
            private set;
        }

        [ContentSerializer]
        public List<AvatarExpressionKeyFrame> ExpressionKeyframes
        {
            get;
            private set;
        }
    }
}
