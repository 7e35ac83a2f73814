/*
 * Tests for SceneNatureManager that push the character and camera through UpdateTarget and
 * RefreshNatureProperties, then read back the global shader values, keywords and camera state the
 * manager leaves behind. Nature() builds one shared setup that each test changes before calling.
 * The bloom path is checked from end to end: the PostProcessingBehaviour on the main camera, a
 * mask camera parented under it, and the temporary render texture passed between them. The format
 * fallback and teardown on disable are checked as well.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

public class SceneNatureManagerTests : SceneTest
{
    /// <summary>
    /// Set by Nature() and read by the tests and by MaskCamera, so Nature() must run first.
    /// </summary>
    Camera mCam;
    Transform mTarget;

    // Fog and bloom on, with a profile, the bloom mask layers and a replacement shader.
    SceneNatureManager Nature()
    {
        // MainCamera puts the camera under a "Player" object, so the mask camera found later is
        // its only child.
        mCam = MainCamera();
        mTarget = new GameObject("Character").transform;
        mTarget.position = new Vector3(1, 2, 3);
        SceneNatureManager nature = new GameObject("Nature").AddComponent<SceneNatureManager>();
        nature.启用雾效 = true;
        nature.雾效颜色 = Color.gray;
        // Comes back as the third component of _eFogParameters.
        nature.高度雾界限 = 3;
        nature.开启泛光 = true;
        nature.m_Profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        // "Water" is Unity's built-in layer 4, so the mask camera is expected to cull to 1 << 4.
        nature._bloomMaskLayers = new[] { "Water" };
        nature.shader4pp = Shader.Find("BloomMask");
        return nature;
    }

    Camera MaskCamera()
    {
        // Returns null when the main camera has no child, so the Assert.Null checks mean the mask
        // object was taken away and not just switched off.
        return mCam.transform.childCount > 0 ? mCam.transform.GetChild(0).GetComponent<Camera>() : null;
    }

    [Fact]
    public void UpdateTargetSetsTheLightTheFogAndTheBloomMask()
    {
        SceneNatureManager nature = Nature();
        nature.整体高光强度 = 1.5f;
        nature.整体环境光 = Color.gray;
        nature.UpdateTarget(mTarget, mCam);

        Assert.Equal(new Vector4(1, 2, 3, 0), Shader.GetGlobalVector("_CustomBindLightPos"));
        // These are static fields on WaterCore, so UpdateTarget also hands the character and
        // camera to the water code.
        Assert.True(WaterCore.mCharacterTrans == mTarget && WaterCore.mMainCam == mCam);
        Assert.Equal(new Vector4(1, 1, 1, 1), Shader.GetGlobalVector("_CustomLightColor"));
        // The test never sets this direction, so it is produced by UpdateTarget from the target at
        // (1, 2, 3) and the camera.
        Assert.Equal(new Vector4(0, 1, 2, 0), Shader.GetGlobalVector("_CustomLightDirection"));
        Assert.Equal(1.5f, Shader.GetGlobalFloat("_HighLightScale"));
        // Color.gray is (0.5, 0.5, 0.5, 1), so the ambient value is expected to reach the shader
        // unchanged.
        Assert.Equal(new Vector4(0.5f, 0.5f, 0.5f, 1), Shader.GetGlobalVector("_AmbientColor"));
        Assert.True(Shader.IsKeywordEnabled("EXTEND_FOG_ON") && !Shader.IsKeywordEnabled("EXTEND_FOG_OFF"));
        Assert.Equal(Color.gray, Shader.GetGlobalColor("_eFogColor"));
        // Only the third value, 3, comes from the setup; 50, 200 and 10 are the manager's own
        // values.
        Assert.Equal(new Vector4(50, 200, 3, 10), Shader.GetGlobalVector("_eFogParameters"));

        PostProcessingBehaviour pp = mCam.GetComponent<PostProcessingBehaviour>();
        Assert.True(pp.enabled && mCam.allowHDR);
        Assert.Same(nature.m_Profile, pp.profile);
        Camera mask = MaskCamera();
        Assert.Equal("CameraForPPMask", mask.gameObject.name);
        Assert.Equal(1 << 4, mask.cullingMask);
        Assert.Equal((CameraClearFlags.SolidColor, Color.black), (mask.clearFlags, mask.backgroundColor));
        // The mask is half of 1920 by 1080 in a one-channel R8 format.
        Assert.Equal((960, 540, RenderTextureFormat.R8), (mask.targetTexture.width, mask.targetTexture.height, mask.targetTexture.format));
        Assert.Same(nature.shader4pp, mask.replacementShader);
        Assert.Equal("RenderType", mask.replacementTag);
        // The private m_MaskTex is read by reflection to show that the behaviour samples the very
        // texture the mask camera renders into.
        Assert.Same(mask.targetTexture, Field(pp, "m_MaskTex").GetValue(pp));
    }

    [Fact]
    public void AreaFogSendsEachZoneWithItsFadeClampedToItsRadius()
    {
        SceneNatureManager nature = Nature();
        nature.开启区域雾 = true;
        float[] fades = { 8, 2, -1 };
        for (int i = 0; i < 3; i++)
            nature.最多支持三个区域[i] = new SceneNatureManager.AreaFog { 区域雾颜色 = Color.cyan, 区域雾中心位置 = new Vector3(i, 0, 0), 区域雾半径 = 5, 区域雾边界过渡长度 = fades[i] };
        nature.UpdateTarget(mTarget, mCam);

        Assert.True(Shader.IsKeywordEnabled("AREA_FOG_ON") && !Shader.IsKeywordEnabled("AREA_FOG_OFF"));
        // The suffixes count from 1, so "3" is the zone at index 2.
        Assert.Equal(Color.cyan, Shader.GetGlobalColor("_eAreaFogColor3"));
        Assert.Equal(new Vector4(50, 200, 0, 10), Shader.GetGlobalVector("_eFogParameters2"));
        // Zone index 1 sits at x = 1, and its radius of 5 travels in w.
        Assert.Equal(new Vector4(1, 0, 0, 5), Shader.GetGlobalVector("_eAreaFogPos2"));
        // Each fade is clamped to 0..radius: 8 becomes 5, 2 stays 2, and -1 becomes 0.
        Assert.Equal(new Vector4(5, 2, 0, 0), Shader.GetGlobalVector("_eAreasFadeLength"));

        nature.启用雾效 = false;
        // A refresh alone, with no new UpdateTarget, is enough to switch the fog keywords over.
        nature.RefreshNatureProperties();
        Assert.True(Shader.IsKeywordEnabled("EXTEND_FOG_OFF") && !Shader.IsKeywordEnabled("EXTEND_FOG_ON"));
    }

    [Fact]
    public void BloomOffOrDisablingReleasesTheMaskAndUnsupportedFormatsFallBack()
    {
        SceneNatureManager nature = Nature();
        nature.UpdateTarget(mTarget, mCam);
        PostProcessingBehaviour pp = mCam.GetComponent<PostProcessingBehaviour>();
        // Start refreshes once more, as after Main's UpdateTarget: the mask is still the only
        // temporary held.
        PlayerLoop.Frame(0.02f);
        // A leak of the texture made by UpdateTarget on the second refresh would leave two entries
        // here.
        Assert.Equal(new[] { MaskCamera().targetTexture }, RenderTexture.temporaries);

        nature.开启泛光 = false;
        nature.RefreshNatureProperties();
        Assert.False(pp.enabled || mCam.allowHDR);
        // Turning bloom off turns off post-processing and HDR and also removes the mask camera.
        Assert.Null(MaskCamera());

        // With R8 unsupported, the next mask texture should drop to RHalf.
        SystemInfo.unsupportedFormats.Add(RenderTextureFormat.R8);
        nature.开启泛光 = true;
        nature.RefreshNatureProperties();
        Assert.True(pp.enabled && mCam.allowHDR);
        Assert.Equal(RenderTextureFormat.RHalf, MaskCamera().targetTexture.format);

        // Disabling the component alone does the same teardown as turning bloom off.
        nature.enabled = false;
        Assert.False(pp.enabled || mCam.allowHDR);
        Assert.Null(MaskCamera());

        SystemInfo.unsupportedFormats.Add(RenderTextureFormat.RHalf);
        // The component is still disabled here, yet a refresh rebuilds the mask; with R8 and RHalf
        // both unsupported, it falls back to Default.
        nature.RefreshNatureProperties();
        Assert.Equal(RenderTextureFormat.Default, MaskCamera().targetTexture.format);
    }

    [Fact]
    public void WithNoCameraStartTurnsTheFogOffAndDisablesItself()
    {
        // No main camera exists in this test, and UpdateTarget is never called.
        SceneNatureManager nature = new GameObject("Nature").AddComponent<SceneNatureManager>();
        nature.启用雾效 = true;
        PlayerLoop.Frame(0.02f);

        Assert.True(Shader.IsKeywordEnabled("EXTEND_FOG_OFF") && !Shader.IsKeywordEnabled("EXTEND_FOG_ON"));
        // Start must turn the fog off even though 启用雾效 is true, and then switch the component off.
        Assert.False(nature.enabled);
    }
}
