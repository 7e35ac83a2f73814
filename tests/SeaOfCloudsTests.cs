/*
 * Tests for SeaOfClouds in its three work modes, using four cloud cards that share two atlas
 * materials. In dynamic batching, the cards get one shared material copy and the cards' UVs hold
 * their atlas regions. In hardware instancing, the cards are hidden and one instanced call is
 * drawn each frame. Without instancing support, the code falls back to batching. Other tests check
 * the global cloud values, the soft-edge toggle across every material, and the on-screen button
 * panel. Build must run first, since the assertions read the cards and materials it keeps.
 */
using GraphicsLib;
using UnityEngine;
using Xunit;

public class SeaOfCloudsTests : SceneTest
{
    /// <summary>
    /// The keyword checked on each material as soft edging is turned on and off.
    /// </summary>
    const string SoftEdge = "SEA_OF_CLOUDS_SOFT_EDGE";

    Camera mCam;
    /// <summary>
    /// The two source materials. Cards with an even index use the first and cards with an odd index
    /// use the second.
    /// </summary>
    Material[] mMats = new Material[2];
    Renderer[] mCards = new Renderer[4];

    // A camera at the origin and four cards sharing two materials, which pick the atlas regions
    // x 0..0.5 and x 0.5..1; the fields are set before activation, as loading a scene does.
    // Runs one frame.
    SeaOfClouds Build(params (string, object)[] fields)
    {
        mCam = MainCamera();
        GameObject root = new GameObject("SeaOfClouds");
        // Keeping the root inactive until the fields are set lets SeaOfClouds see them from its
        // first activation.
        root.SetActive(false);
        for (int i = 0; i < 2; i++)
        {
            mMats[i] = new Material(Shader.Find("Cloud"));
            // Scale 0.5 with an x offset of 0 or 0.5 gives the left and right halves of the
            // atlas's lower half.
            mMats[i].SetVector("_MainTexScaleOffset", new Vector4(0.5f, 0.5f, 0.5f * i, 0));
        }
        for (int i = 0; i < 4; i++)
        {
            GameObject card = new GameObject("Card" + i);
            card.transform.SetParent(root.transform);
            // The cards sit at x = 0, 10, 20 and 30, away from the camera at the origin, so
            // turning them to face it changes each rotation.
            card.transform.position = new Vector3(i * 10, 30, 40);
            // The mesh name "Cloud" shows up in the recorded DrawMeshInstanced line.
            card.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Cloud" };
            mCards[i] = card.AddComponent<MeshRenderer>();
            mCards[i].sharedMaterial = mMats[i % 2];
        }
        SeaOfClouds clouds = root.AddComponent<SeaOfClouds>();
        // The fields are private or serialized, so they are set by reflection, as scene loading
        // would set them.
        foreach ((string name, object value) in fields)
            Field(clouds, name).SetValue(clouds, value);
        root.SetActive(true);
        PlayerLoop.Frame(0.02f);
        return clouds;
    }

    void Click(string button)
    {
        // The click is queued before the frame so the GUI code sees the button pressed during that
        // frame.
        PlayerLoop.clicks.Add(button);
        PlayerLoop.Frame(0.02f);
    }

    void AssertTurnedToCamera(Renderer card)
    {
        // The forward vector should match the unit direction from the camera to the card.
        Near((card.transform.position - mCam.transform.position).normalized, card.transform.forward);
    }

    [Fact]
    public void DynamicBatchingSharesOneMaterialAndBakesEachRegionIntoUVs()
    {
        Build();

        Material shared = mCards[0].sharedMaterial;
        // The shared material is a copy, so the source materials stay as they were.
        Assert.NotSame(mMats[0], shared);
        Assert.All(mCards, c => Assert.Same(shared, c.sharedMaterial));
        // The atlas regions are moved into the UVs, so the shared copy's scale/offset goes back to
        // identity.
        Assert.Equal(new Vector4(1, 1, 0, 0), shared.GetVector("_MainTexScaleOffset"));

        Mesh left = mCards[0].GetComponent<MeshFilter>().sharedMesh;
        Mesh right = mCards[1].GetComponent<MeshFilter>().sharedMesh;
        // Cards 0 and 2 had the same source material, so they share one baked mesh.
        Assert.Same(left, mCards[2].GetComponent<MeshFilter>().sharedMesh);
        Assert.Equal(new[] { new Vector2(0, 0), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0), new Vector2(0, 0.5f) }, left.uv);
        // Each UV is u * 0.5 + 0.5 * i, v * 0.5. For example, a corner at (1, 1) on the right card
        // becomes (1, 0.5).
        Assert.Equal(new[] { new Vector2(0.5f, 0), new Vector2(1, 0.5f), new Vector2(1, 0), new Vector2(0.5f, 0.5f) }, right.uv);

        AssertTurnedToCamera(mCards[1]);
    }

    [Fact]
    public void InstancingHidesTheCardsAndDrawsThemAllInOneCallEachFrame()
    {
        SeaOfClouds clouds = Build(("工作模式", SeaOfClouds.WorkMode.硬件实例化));

        Assert.All(mCards, c => Assert.False(c.gameObject.activeSelf));
        Assert.Equal(new[] { "DrawMeshInstanced Cloud Cloud x4" }, PlayerLoop.record);
        Material instanced = (Material)Field(clouds, "mInstancedMat").GetValue(clouds);
        Assert.NotSame(mMats[0], instanced);
        // The instanced copy is set to queue 2999.
        Assert.Equal(2999, instanced.renderQueue);
        AssertTurnedToCamera(mCards[3]);

        PlayerLoop.Frame(0.02f);
        // A second frame again records exactly one call, so the instanced draw is issued every
        // frame and not only once.
        Assert.Equal(new[] { "DrawMeshInstanced Cloud Cloud x4" }, PlayerLoop.record);
    }

    [Fact]
    public void WithoutInstancingSupportFallsBackToDynamicBatching()
    {
        SystemInfo.supportsInstancing = false;
        Build(("工作模式", SeaOfClouds.WorkMode.硬件实例化));

        // No instanced draw is recorded, and the cards stay visible with a shared material copy.
        Assert.Empty(PlayerLoop.record);
        Assert.All(mCards, c => Assert.True(c.gameObject.activeSelf));
        Assert.NotSame(mMats[0], mCards[0].sharedMaterial);
        Assert.Same(mCards[0].sharedMaterial, mCards[1].sharedMaterial);
    }

    [Fact]
    public void SetsTheGlobals()
    {
        Build(("色调", new Color(1, 0.5f, 0.5f, 0.8f)), ("亮度", 2f), ("淡变半径", 30f), ("变淡指数", 2f), ("柔化穿插交界", 1f));

        // The tint's RGB is multiplied by 亮度 2, and its alpha of 0.8 is left as it is.
        Assert.Equal(new Vector4(2, 1, 1, 0.8f), Shader.GetGlobalVector("gSeaOfCloudsColor"));
        Assert.Equal(30f, Shader.GetGlobalFloat("gSeaOfCloudsFadeDist"));
        Assert.Equal(2f, Shader.GetGlobalFloat("gSeaOfCloudsFadePow"));
        Assert.Equal(2f, Shader.GetGlobalFloat("gSeaOfCloudsSoftEdge"));
    }

    [Fact]
    public void SoftEdgeTurnsTheDepthTextureAndKeywordOnAndOffOnEveryMaterial()
    {
        SeaOfClouds clouds = Build(("显示程序界面", true));
        // Switching to instancing first makes sure the instanced copy exists before soft edging is
        // toggled.
        Click("硬件实例化云海");
        Assert.All(mCards, c => Assert.False(c.gameObject.activeSelf));

        // The originals, and the instanced and dynamic copies that each change of settings makes.
        Click("柔化穿插交界");
        Assert.Equal(DepthTextureMode.Depth, mCam.depthTextureMode);
        Assert.All(Materials(clouds), m => Assert.True(m.IsKeywordEnabled(SoftEdge)));
        Assert.Equal(0.5f, Shader.GetGlobalFloat("gSeaOfCloudsSoftEdge"));

        Click("柔化穿插交界");
        Assert.Equal(DepthTextureMode.None, mCam.depthTextureMode);
        Assert.All(Materials(clouds), m => Assert.False(m.IsKeywordEnabled(SoftEdge)));
    }

    Material[] Materials(SeaOfClouds clouds)
    {
        // Both source materials and both copies, read by reflection from the private fields.
        return new[] { mMats[0], mMats[1], (Material)Field(clouds, "mInstancedMat").GetValue(clouds), (Material)Field(clouds, "mDynamicMat").GetValue(clouds) };
    }

    [Fact]
    public void PanelMarksTheModeAndItsHideButtonRestoresTheModeBefore()
    {
        Build(("显示程序界面", true));
        // The tick marks the active mode, which is dynamic batching when no mode is set.
        Assert.Equal(new[]
        {
            "Button 显示/隐藏云海",
            "Button 不合批云海",
            "Button 动态批处理云海 √",
            "Button 硬件实例化云海",
            "Button 柔化穿插交界"
        }, PlayerLoop.record);

        Click("显示/隐藏云海");
        Assert.All(mCards, c => Assert.False(c.gameObject.activeSelf));

        // Showing the clouds again brings back the mode that was active before hiding, and the
        // tick returns to dynamic batching.
        Click("显示/隐藏云海");
        Assert.All(mCards, c => Assert.True(c.gameObject.activeSelf));
        Assert.Contains("Button 动态批处理云海 √", PlayerLoop.record);
    }
}
