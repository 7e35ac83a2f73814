using UnityEngine;
using Xunit;

public class LookCameraTests : SceneTest
{
    Animator mAnimator;

    // A head 1.6 above a character standing away from the origin; RotateSpeed and combineValue 1
    // land the target rotation in one frame.
    LookCamera Head(Vector3 cameraPos, float headYaw)
    {
        MainCamera().transform.position = cameraPos;
        GameObject character = new GameObject("Character");
        character.transform.position = new Vector3(10, 0, 0);
        Transform head = new GameObject("Head").transform;
        head.SetParent(character.transform);
        head.localPosition = new Vector3(0, 1.6f, 0);
        head.rotation = Quaternion.Euler(0, headYaw, 0);
        mAnimator = character.AddComponent<Animator>();
        mAnimator.Play("idle");
        LookCamera look = character.AddComponent<LookCamera>();
        look.head = head;
        look.RotateSpeed = 1;
        look.combineValue = 1;
        return look;
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            PlayerLoop.Frame(0.3f);
    }

    [Fact]
    public void HeadLooksFromItselfToTheCameraOnceIdleHasLastedTheDelay()
    {
        LookCamera look = Head(new Vector3(13, 1.6f, 10), 0);
        Frames(1);
        // Another state keeps the blend at 0 and restarts the idle timer.
        mAnimator.Play("run");
        Frames(2);
        mAnimator.Play("idle");
        Frames(2);
        Near(Vector3.forward, look.head.forward);

        Frames(1);
        Near(new Vector3(3, 0, 10).normalized, look.head.forward);
    }

    [Fact]
    public void YawThatWouldSwingPastMaxRotaIsTurnedBackToWithinIt()
    {
        // Inside rightAngles the head turns right by MaxRota at most, outside it left.
        LookCamera look = Head(new Vector3(10, 1.6f, -10), 0);
        look.delayTime = 0;
        Frames(1);
        Assert.Equal(45, look.head.eulerAngles.y, 2);

        PlayerLoop.Reset();
        look = Head(new Vector3(20, 1.6f, 0), 270);
        look.delayTime = 0;
        Frames(1);
        Assert.Equal(225, look.head.eulerAngles.y, 2);

        // A small turn across 0/360 is no swing: from 350 the head turns on to the camera.
        PlayerLoop.Reset();
        look = Head(new Vector3(11, 1.6f, 10), 350);
        look.delayTime = 0;
        Frames(1);
        Near(new Vector3(1, 0, 10).normalized, look.head.forward);
    }
}
