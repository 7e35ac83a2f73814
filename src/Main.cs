using FMODUnity;
using GraphicsLib;
using UnityEngine;
using UnityEngine.PostProcessing;

/// <summary>
/// Added by Driver: builds the game's scene and sets each script going as its callers expect.
/// Materials take placeholder shaders and meshes are blank placeholders.
/// </summary>
public class Main : MonoBehaviour
{
    void Start()
    {
        // The player: the camera above and behind the character, who stands in the walkable grid.
        Transform player = new GameObject("Player").transform;
        GameObject camGo = new GameObject("Main Camera");
        camGo.tag = "MainCamera";
        camGo.transform.SetParent(player);
        camGo.transform.position = new Vector3(5, 6, -3);
        camGo.transform.LookAt(new Vector3(5, 1, 5));
        Camera cam = camGo.AddComponent<Camera>();
        camGo.AddComponent<GaussianBlur>().blurMat = new Material(Shader.Find("GaussianBlur"));

        GameObject character = new GameObject("Character");
        character.transform.SetParent(player);
        character.transform.position = new Vector3(5, 0, 5);
        Transform head = new GameObject("Head").transform;
        head.SetParent(character.transform);
        head.localPosition = new Vector3(0, 1.6f, 0);
        character.AddComponent<Animator>().Play("idle");
        character.AddComponent<LookCamera>().head = head;
        // Its Awake looks for the camera under the character's parent.
        character.AddComponent<MapChecker>();

        // The ground under the whole grid, top at y 0, with a safe patch and a rock.
        Box("Ground", "ground", "runable", new Vector3(5, -0.5f, 5), new Vector3(20, 1, 20));
        Box("Safe", "ground", "safe", new Vector3(8, -0.4f, 8), new Vector3(2, 1, 2));
        Box("Rock", "Default", "obstruct", new Vector3(8, 0.5f, 2), Vector3.one);

        GameObject water = Box("Water", "Water", "water", new Vector3(1.5f, -0.5f, 5), new Vector3(3, 1, 10));
        water.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Water" };
        water.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Water"));
        WaterCore waterCore = water.AddComponent<WaterCore>();
        waterCore.waterQuality = WaterCore.WaterQuality.High;
        waterCore.mWaterSurfacePositions = new[] { new WaterCore.WaterSurfacePosition { center = new Vector3(1.5f, 0, 5), radius = 6 } };
        waterCore._underWaterLayers = new[] { "Default", "ground" };
        waterCore._reflectionLayers = new[] { "Default" };

        SceneNatureManager nature = new GameObject("Nature").AddComponent<SceneNatureManager>();
        nature.启用雾效 = true;
        nature.开启泛光 = true;
        nature.m_Profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        nature._bloomMaskLayers = new[] { "Water" };
        nature.UpdateTarget(character.transform, cam);

        GameObject shadow = new GameObject("Shadow");
        shadow.AddComponent<Projector>().material = new Material(Shader.Find("ShadowProjector"));
        ShadowProjector shadowProjector = shadow.AddComponent<ShadowProjector>();
        shadowProjector._shader = Shader.Find("ShadowCaster");
        shadowProjector.Init(512, 512);
        shadowProjector.UpdateTarget(character.transform, new Vector3(-2, 10, -2), character.transform.position);
        shadowProjector.UpdateAspectRatio(1);
        shadowProjector.UpdateOrthographicSize(4);

        // Cloud cards sharing two materials, each picking its region of the atlas.
        GameObject clouds = new GameObject("SeaOfClouds");
        Material[] cloudMats = new Material[2];
        for (int i = 0; i < 2; i++)
        {
            cloudMats[i] = new Material(Shader.Find("SeaOfClouds"));
            cloudMats[i].SetVector("_MainTexScaleOffset", new Vector4(0.5f, 0.5f, 0.5f * i, 0));
        }
        for (int i = 0; i < 4; i++)
        {
            GameObject card = new GameObject("Cloud" + i);
            card.transform.SetParent(clouds.transform);
            card.transform.position = new Vector3(i * 10 - 15, 30, 40);
            card.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Cloud" };
            card.AddComponent<MeshRenderer>().sharedMaterial = cloudMats[i % 2];
        }
        clouds.AddComponent<SeaOfClouds>();

        SceneGirdDrawHelper grid = new GameObject("SceneGrid").AddComponent<SceneGirdDrawHelper>();
        grid.RightTopPos = new Vector2(10, 10);
        grid.Height = 0.2f;
        grid.DrawSceneRoad(SceneRoadHelper.GetCurSceneRoadList(1, grid.LeftBottomPos, grid.RightTopPos));

        GameObject fmod = new GameObject("FMOD");
        fmod.AddComponent<FMODRuntimeManagerOnGUIHelper>().TargetRuntimeManager = fmod.AddComponent<RuntimeManager>();
    }

    static GameObject Box(string name, string layer, string tag, Vector3 center, Vector3 size)
    {
        GameObject go = new GameObject(name);
        go.layer = LayerMask.NameToLayer(layer);
        go.tag = tag;
        go.transform.position = center;
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }
}
