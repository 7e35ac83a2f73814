/*
 * Checks that PostProcessingBehaviour with a fresh profile blits the screen once through its uber
 * material. Each frame it sets that material's colour-space and switch keywords from the profile's
 * global settings.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

public class GlobalSettingsTests : SceneTest
{
    [Fact]
    public void EachFrameSetsTheUberMaterialsKeywordsFromTheSettings()
    {
        PostProcessingBehaviour pp = MainCamera().gameObject.AddComponent<PostProcessingBehaviour>();
        pp.profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        string[] keywords = { "SRC_COL_SPACE_LINEAR", "SRC_COL_SPACE_SIMPLE_LINEAR", "NO_AUTO_EXPOSURE", "NO_SATURATE" };

        PlayerLoop.Frame(0.02f);
        Assert.Equal(new[] { "Blit 1920x1080 -> screen Hidden/Post FX/Uber Shader" }, PlayerLoop.record);
        Material uber = (Material)Field(pp, "m_UberMaterial").GetValue(pp);
        // A fresh profile's defaults turn on the simple linear colour space, no auto exposure and
        // no saturate.
        Assert.Equal(new[] { "SRC_COL_SPACE_SIMPLE_LINEAR", "NO_AUTO_EXPOSURE", "NO_SATURATE" }, Enabled(uber, keywords));

        // A switch turned off clears its keyword on the next frame.
        GlobalModel.Settings settings = pp.profile.global.settings;
        settings.srcColorSpace = GlobalModel.SrcColorSpace.Linear;
        settings.noSaturate = false;
        // The edited settings are written back to the profile before the frame that should see
        // them.
        pp.profile.global.settings = settings;
        PlayerLoop.Frame(0.02f);
        Assert.Equal(new[] { "SRC_COL_SPACE_LINEAR", "NO_AUTO_EXPOSURE" }, Enabled(uber, keywords));

        settings.srcColorSpace = GlobalModel.SrcColorSpace.Gamma;
        pp.profile.global.settings = settings;
        PlayerLoop.Frame(0.02f);
        // Gamma turns off both colour-space keywords.
        Assert.Equal(new[] { "NO_AUTO_EXPOSURE" }, Enabled(uber, keywords));
    }
}
