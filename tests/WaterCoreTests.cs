/*
 * Tests for WaterCore. At High quality, the water adds a refraction camera as a child of the main
 * camera and a reflection camera beside it under "Player". Their textures are handed to the water
 * material. The reflection is drawn only while the static character transform is inside a surface
 * zone. Lower qualities change the performance keyword and remove both cameras.
 */
using UnityEngine;
using Xunit;

public class WaterCoreTests : SceneTest
{
    /// <summary>
    /// The test expects exactly one of these to be enabled for each quality.
    /// </summary>
    static readonly string[] Keywords = { "PERFORMANCE_LOW", "PERFORMANCE_MIDDLE", "PERFORMANCE_HIGH" };

    Camera mCam;
    Material mMat;

    // A main camera at y 5 looking down, and water at High whose one zone, at height 2, holds the
    // character. Runs one frame.
    WaterCore Water()
    {
        mCam = MainCamera();
        mCam.transform.position = new Vector3(0, 5, -10);
        // A pitch of 30 and a roll of 10 give the mirroring something to flip.
        mCam.transform.localEulerAngles = new Vector3(30, 0, 10);
        GameObject go = new GameObject("Water");
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Water"));
        WaterCore water = go.AddComponent<WaterCore>();
        water.waterQuality = WaterCore.WaterQuality.High;
        // The character at the origin is within the radius of 10 from the centre, so the
        // reflection starts enabled.
        water.mWaterSurfacePositions = new[] { new WaterCore.WaterSurfacePosition { center = new Vector3(0, 2, 0), radius = 10 } };
        water._underWaterLayers = new[] { "Default" };
        // The test expects "ground" to map to layer 8, as the cullingMask of 1 << 8 shows.
        water._reflectionLayers = new[] { "ground" };
        WaterCore.mCharacterTrans = new GameObject("Character").transform;
        PlayerLoop.Frame(0.02f);
        mMat = go.GetComponent<Renderer>().sharedMaterial;
        return water;
    }

    Camera Refraction() { return mCam.transform.childCount > 0 ? mCam.transform.GetChild(0).GetComponent<Camera>() : null; }
    /// <summary>
    /// The reflection camera is the second child of "Player", next to the main camera.
    /// </summary>
    Camera Reflection() { return mCam.transform.parent.childCount > 1 ? mCam.transform.parent.GetChild(1).GetComponent<Camera>() : null; }

    [Fact]
    public void HighRendersRefractionAndAMirroredReflectionWhileTheCharacterIsInAZone()
    {
        WaterCore water = Water();
        Assert.Equal(new[] { "PERFORMANCE_HIGH" }, Enabled(mMat, Keywords));

        Camera refraction = Refraction(), reflection = Reflection();
        Assert.Equal(("CamForRefraction", 1 << 0), (refraction.gameObject.name, refraction.cullingMask));
        Assert.Equal(("CamForReflection", 1 << 8), (reflection.gameObject.name, reflection.cullingMask));
        foreach (Camera cam in new[] { refraction, reflection })
        {
            Assert.Equal((960, 540), (cam.targetTexture.width, cam.targetTexture.height));
            Assert.Equal((CameraClearFlags.SolidColor, Color.black), (cam.clearFlags, cam.backgroundColor));
        }
        Assert.Same(refraction.targetTexture, mMat.GetTexture("_SceneUnderWater"));
        Assert.Same(reflection.targetTexture, mMat.GetTexture("_SkyTex"));

        // Mirrored across the zone's height 2, pitch negated and roll turned by 180.
        Assert.True(reflection.enabled);
        // The y value of 5 is mirrored across 2, giving 2 - (5 - 2) = -1.
        Near(new Vector3(0, -1, -10), reflection.transform.position);
        // A pitch of 30 negated gives 330, and a roll of 10 plus 180 gives 190.
        Near(new Vector3(330, 0, 190), reflection.transform.localEulerAngles);

        // At a distance of 20, the character is outside the radius of 10.
        WaterCore.mCharacterTrans.position = new Vector3(20, 0, 0);
        PlayerLoop.Frame(0.02f);
        Assert.False(reflection.enabled);
        // Leaving the zone also removes _SkyTex from the material.
        Assert.Null(mMat.GetTexture("_SkyTex"));
    }

    [Fact]
    public void LowerQualitiesDropBothCamerasAndTheSameLevelChangesNothing()
    {
        WaterCore water = Water();
        RenderTexture sky = Reflection().targetTexture;
        water.SetWaterQuality((int)WaterCore.WaterQuality.High);
        // Asking for the level already set keeps the same texture instead of building a new one.
        Assert.Same(sky, Reflection().targetTexture);

        water.SetWaterQuality((int)WaterCore.WaterQuality.Medium);
        Assert.Equal(new[] { "PERFORMANCE_MIDDLE" }, Enabled(mMat, Keywords));
        Assert.Null(Refraction());
        Assert.Null(Reflection());

        water.SetWaterQuality((int)WaterCore.WaterQuality.Low);
        Assert.Equal(new[] { "PERFORMANCE_LOW" }, Enabled(mMat, Keywords));
    }

    [Fact]
    public void WithNoMainCameraStartDisablesTheWater()
    {
        GameObject go = new GameObject("Water");
        // A renderer with no material, and no camera tagged as main.
        go.AddComponent<MeshRenderer>();
        WaterCore water = go.AddComponent<WaterCore>();
        PlayerLoop.Frame(0.02f);
        Assert.False(water.enabled);
    }
}
