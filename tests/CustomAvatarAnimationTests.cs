/*
 * Checks that the avatar animation player blends a bone between two keyframes and handles the end
 * of the animation with and without looping. Each test builds a fresh player through Player(),
 * advances it with a single Update, then reads CurrentPosition and BoneTransforms.
 */
using System;
using System.Collections.Generic;
using CustomAvatarAnimation;
using Microsoft.Xna.Framework;
using Xunit;

public class CustomAvatarAnimationTests
{
    static readonly Matrix End = Matrix.CreateRotationY(MathHelper.PiOver2) * Matrix.CreateTranslation(10, 0, 0);

    // Bone 3 turns a quarter and moves 10 units over the one second the animation lasts.
    static CustomAvatarAnimationPlayer Player()
    {
        List<AvatarKeyFrame> keyframes = new List<AvatarKeyFrame>
        {
            new AvatarKeyFrame(3, TimeSpan.Zero, Matrix.Identity),
            new AvatarKeyFrame(3, TimeSpan.FromSeconds(1), End),
        };
        return new CustomAvatarAnimationPlayer("Test", TimeSpan.FromSeconds(1), keyframes, new List<AvatarExpressionKeyFrame>());
    }

    /// <summary>
    /// Matrices are compared element by element to four decimal places, so rounding in the blended
    /// rotation does not fail the test.
    /// </summary>
    static void AssertNear(Matrix expected, Matrix actual)
    {
        for (int i = 0; i < 16; i++)
            Assert.Equal(expected[i], actual[i], 4);
    }

    [Fact]
    public void BoneTransforms_BetweenTwoKeyframes_TurnsAndMovesPartWay()
    {
        CustomAvatarAnimationPlayer player = Player();

        player.Update(TimeSpan.FromSeconds(0.5), false);

        // Half of one second is half of each motion: PiOver2 / 2 = PiOver4 of turn and 10 * 0.5 =
        // 5 units of travel.
        AssertNear(Matrix.CreateRotationY(MathHelper.PiOver4) * Matrix.CreateTranslation(5, 0, 0), player.BoneTransforms[3]);
        // Bone 0 has no keyframes and stays at identity.
        Assert.Equal(Matrix.Identity, player.BoneTransforms[0]);
    }

    [Fact]
    public void Update_WithoutLoop_StopsAtLength()
    {
        CustomAvatarAnimationPlayer player = Player();

        player.Update(TimeSpan.FromSeconds(1.5), false);

        // 1.5 s on a 1 s animation without looping stops at Length.
        Assert.Equal(player.Length, player.CurrentPosition);
        AssertNear(End, player.BoneTransforms[3]);
    }

    [Fact]
    public void Update_WithLoop_WrapsToTheStart()
    {
        CustomAvatarAnimationPlayer player = Player();

        player.Update(TimeSpan.FromSeconds(1.25), true);

        // With looping, 1.25 s wraps to 0.25 s, a quarter of each motion: PiOver2 / 4 of turn and
        // 2.5 units.
        Assert.Equal(TimeSpan.FromSeconds(0.25), player.CurrentPosition);
        AssertNear(Matrix.CreateRotationY(MathHelper.PiOver2 / 4) * Matrix.CreateTranslation(2.5f, 0, 0), player.BoneTransforms[3]);
    }
}
