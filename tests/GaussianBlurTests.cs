/*
 * Checks that the blur renders through a quarter-size texture (1920x1080 to 480x270). It runs its
 * material passes there and copies the result to the screen, with no passes once blurIteration is
 * 0.
 */
using UnityEngine;
using Xunit;

public class GaussianBlurTests : SceneTest
{
    [Fact]
    public void BlursTheScreenAtReducedSizeThenSendsItOn()
    {
        GaussianBlur blur = MainCamera().gameObject.AddComponent<GaussianBlur>();
        blur.blurMat = new Material(Shader.Find("blurMat"));
        blur.blurRTQuality = GaussianBlur.RTQuality.Quater;

        PlayerLoop.Frame(0.02f);
        Assert.Equal(new[]
        {
            "Blit 1920x1080 -> 480x270",
            "Blit 480x270 -> 480x270 blurMat",
            "Blit 480x270 -> 480x270 blurMat",
            "Blit 480x270 -> screen"
        }, PlayerLoop.record);

        blur.blurIteration = 0;
        PlayerLoop.Frame(0.02f);
        Assert.Equal(new[] { "Blit 1920x1080 -> 480x270", "Blit 480x270 -> screen" }, PlayerLoop.record);
    }
}
