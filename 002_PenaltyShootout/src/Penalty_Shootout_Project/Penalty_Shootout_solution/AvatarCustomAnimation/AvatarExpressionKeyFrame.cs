/*
 * Holds one expression keyframe, a time and an AvatarExpression. Its private setters are filled by
 * the content reader because of the ContentSerializer attributes.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimation
{
    public class AvatarExpressionKeyFrame
    {
        [ContentSerializer]
        public TimeSpan Time
        {
            get;
            private set;
        }

        [ContentSerializer]
        public AvatarExpression Expression
        {
            get;
            private set;
        }
    }
}
