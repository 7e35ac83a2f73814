/*
 * Checks that the on-GUI helper writes its manager's status label each frame, and writes nothing
 * once that manager is destroyed.
 */
using FMODUnity;
using UnityEngine;
using Xunit;

public class FMODTests : SceneTest
{
    [Fact]
    public void HelperDrawsItsManagersOverlayWhileTheManagerLives()
    {
        GameObject go = new GameObject("FMOD");
        RuntimeManager manager = go.AddComponent<RuntimeManager>();
        go.AddComponent<FMODRuntimeManagerOnGUIHelper>().TargetRuntimeManager = manager;

        PlayerLoop.Frame(0.02f);
        Assert.Equal(new[] { "Label FMOD Studio: no sound device" }, PlayerLoop.record);

        Object.Destroy(manager);
        PlayerLoop.Frame(0.02f);
        Assert.Empty(PlayerLoop.record);
    }
}
