/*
 * Tests for ShadowProjector, which renders a shadow texture with a camera on its own object and
 * feeds that texture to the Projector that RequireComponent adds. Init must come first, since it
 * makes the camera's texture and puts it into the projector material. UpdateTarget fixes an offset
 * from the target, and later frames keep to that offset.
 */
using UnityEngine;
using Xunit;

public class ShadowProjectorTests : SceneTest
{
    // RequireComponent brings the Projector.
    ShadowProjector Shadow()
    {
        GameObject go = new GameObject("Shadow");
        ShadowProjector shadow = go.AddComponent<ShadowProjector>();
        // Init writes _ShadowTex into this material, so it has to be set before Init is called.
        go.GetComponent<Projector>().material = new Material(Shader.Find("Projector"));
        shadow._shader = Shader.Find("ShadowCaster");
        return shadow;
    }

    [Fact]
    public void InitMakesTheLightCameraAndTextureAndTheShadowFollowsItsTarget()
    {
        ShadowProjector shadow = Shadow();
        // Width 256, height 128 and antialiasing 4. The two-argument form further down leaves the
        // antialiasing out.
        shadow.Init(256, 128, 4);
        Camera cam = shadow.GetComponent<Camera>();
        Projector projector = shadow.GetComponent<Projector>();
        RenderTexture tex = cam.targetTexture;
        Assert.True(cam.orthographic);
        Assert.Equal(("shadow texture for projection", 256, 128, RenderTextureFormat.R8), (tex.name, tex.width, tex.height, tex.format));
        Assert.Equal((FilterMode.Bilinear, 4), (tex.filterMode, tex.antiAliasing));
        Assert.Equal((shadow._shader, "RenderType"), (cam.replacementShader, cam.replacementTag));
        Assert.Same(tex, projector.material.GetTexture("_ShadowTex"));

        Transform target = new GameObject("Character").transform;
        target.position = new Vector3(1, 0, 1);
        shadow.UpdateTarget(target, new Vector3(0, 10, -10), target.position);
        // The target at (1, 0, 1) plus the offset (0, 10, -10) gives (1, 10, -9).
        Near(new Vector3(1, 10, -9), shadow.transform.position);
        // The direction from (1, 10, -9) to the target at (1, 0, 1) is (0, -10, 10), which
        // normalizes to this value.
        Vector3 forward = new Vector3(0, -1, 1).normalized;
        Near(forward, shadow.transform.forward);

        target.position = new Vector3(3, 0, 1);
        PlayerLoop.Frame(0.02f);
        // After the target moves, one frame keeps the same offset, so the shadow follows to (3,
        // 10, -9) and the direction stays the same.
        Near(new Vector3(3, 10, -9), shadow.transform.position);
        Near(forward, shadow.transform.forward);

        shadow.UpdateAspectRatio(2);
        shadow.UpdateOrthographicSize(6);
        // Aspect and size are written to the camera and the projector together, so the two stay in
        // step.
        Assert.Equal((2f, 2f, 6f, 6f), (cam.aspect, projector.aspectRatio, cam.orthographicSize, projector.orthographicSize));

        Object.Destroy(shadow.gameObject);
        // Unity's == null is true for a destroyed object, so destroying the shadow also releases
        // its texture.
        Assert.True(tex == null);
    }

    [Fact]
    public void UnsupportedFormatsFallBackToRHalfThenDefault()
    {
        SystemInfo.unsupportedFormats.Add(RenderTextureFormat.R8);
        ShadowProjector shadow = Shadow();
        shadow.Init(64, 64);
        Assert.Equal(RenderTextureFormat.RHalf, shadow._shadowTex.format);

        SystemInfo.unsupportedFormats.Add(RenderTextureFormat.RHalf);
        // Calling Init again rebuilds the texture under the new limits.
        shadow.Init(64, 64);
        Assert.Equal(RenderTextureFormat.Default, shadow._shadowTex.format);
    }
}
