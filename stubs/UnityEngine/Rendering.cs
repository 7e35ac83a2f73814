// A stand-in for the Unity engine: cameras, shaders, materials, meshes, renderers and render
// textures. Nothing is rendered: Graphics, Gizmos and GUILayout write each draw as a line of the
// record (PlayerLoop.record), which is this stand-in's screen.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Keeps what scripts set as plain state for the host to read. Global shader values and
    /// keywords sit in static collections that ClearGlobals empties. Each material holds its own
    /// copies of its values, textures and keywords. The temporaries set tracks render textures from
    /// GetTemporary until they are released.
    /// </summary>
    public enum RenderTextureFormat { Default, R8, RHalf }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum DepthTextureMode { None, Depth }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    public class Camera : Behaviour
    {
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor;
        public RenderTexture targetTexture;
        public DepthTextureMode depthTextureMode;
        public bool allowHDR;
        public bool orthographic;
        public float orthographicSize = 5;
        public float aspect = 16f / 9;

        // What SetReplacementShader was given, for the host to read.
        public Shader replacementShader;
        public string replacementTag;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.s_All)
                {
                    Camera cam = go.GetComponent<Camera>();
                    if (go.CompareTag("MainCamera") && cam != null && cam.isActiveAndEnabled)
                        return cam;
                }
                return null;
            }
        }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : PlayerLoop.screenWidth; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : PlayerLoop.screenHeight; } }

        public void CopyFrom(Camera other)
        {
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            targetTexture = other.targetTexture;
            depthTextureMode = other.depthTextureMode;
            allowHDR = other.allowHDR;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            aspect = other.aspect;
        }

        public void SetReplacementShader(Shader shader, string replacementTag)
        {
            replacementShader = shader;
            this.replacementTag = replacementTag;
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Vector4> s_Vectors = new Dictionary<string, Vector4>();
        static readonly Dictionary<string, float> s_Floats = new Dictionary<string, float>();
        static readonly HashSet<string> s_Keywords = new HashSet<string>();

        /// <summary>
        /// Any name gives a new shader with that name, whereas Unity's Shader.Find gives null for a
        /// shader it cannot find. Each call here returns a separate object.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }

        public static void SetGlobalVector(string name, Vector4 value) { s_Vectors[name] = value; }
        public static void SetGlobalColor(string name, Color value) { s_Vectors[name] = value; }
        public static void SetGlobalFloat(string name, float value) { s_Floats[name] = value; }

        public static Vector4 GetGlobalVector(string name)
        {
            Vector4 v;
            return s_Vectors.TryGetValue(name, out v) ? v : Vector4.zero;
        }

        public static Color GetGlobalColor(string name)
        {
            Vector4 v = GetGlobalVector(name);
            return new Color(v.x, v.y, v.z, v.w);
        }

        public static float GetGlobalFloat(string name)
        {
            float f;
            return s_Floats.TryGetValue(name, out f) ? f : 0;
        }

        public static void EnableKeyword(string keyword) { s_Keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { s_Keywords.Remove(keyword); }
        public static bool IsKeywordEnabled(string keyword) { return s_Keywords.Contains(keyword); }

        internal static void ClearGlobals()
        {
            s_Vectors.Clear();
            s_Floats.Clear();
            s_Keywords.Clear();
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();

        public Vector2 mainTextureScale = Vector2.one;
        public Vector2 mainTextureOffset;
        public bool enableInstancing;
        public int renderQueue = 2000;

        public Material(Shader shader)
        {
            name = shader.name;
        }

        public Material(Material source)
        {
            name = source.name;
            m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Keywords = new HashSet<string>(source.m_Keywords);
            mainTextureScale = source.mainTextureScale;
            mainTextureOffset = source.mainTextureOffset;
            enableInstancing = source.enableInstancing;
            renderQueue = source.renderQueue;
        }

        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }

        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }

        public Texture GetTexture(string name)
        {
            Texture t;
            return m_Textures.TryGetValue(name, out t) ? t : null;
        }

        public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }

        public Vector4 GetVector(string name)
        {
            Vector4 v;
            return m_Vectors.TryGetValue(name, out v) ? v : Vector4.zero;
        }

        /// <summary>
        /// Only vectors and textures already set on this material count here, whereas Unity asks
        /// the material's shader whether it declares the property.
        /// </summary>
        public bool HasProperty(string name) { return m_Vectors.ContainsKey(name) || m_Textures.ContainsKey(name); }
    }

    public class MaterialPropertyBlock
    {
        readonly Dictionary<string, Vector4[]> m_Arrays = new Dictionary<string, Vector4[]>();

        public void SetVectorArray(string name, Vector4[] values) { m_Arrays[name] = values; }
    }

    public class Texture : Object
    {
    }

    public class RenderTexture : Texture
    {
        public int width;
        public int height;
        public RenderTextureFormat format;
        public FilterMode filterMode = FilterMode.Bilinear;
        public int antiAliasing = 1;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        // The pool's temporaries that are out and not yet given back, for the host to read.
        public static readonly HashSet<RenderTexture> temporaries = new HashSet<RenderTexture>();

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            // Each call makes a new texture, whereas Unity may hand back a pooled texture of
            // matching size and format.
            RenderTexture temp = new RenderTexture(width, height, depthBuffer, format);
            temporaries.Add(temp);
            return temp;
        }

        public static void ReleaseTemporary(RenderTexture temp) { temporaries.Remove(temp); }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public int[] triangles;
        public Vector2[] uv;

        // Normals and bounds serve only the renderer, which this stand-in has not.
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        Material m_Instance;

        // The first read copies the shared material; the renderer keeps that copy from then on.
        public Material material
        {
            get
            {
                if (m_Instance == null || sharedMaterial != m_Instance)
                    sharedMaterial = m_Instance = new Material(sharedMaterial);
                return m_Instance;
            }
        }

        /// <summary>
        /// Here visibility only needs the renderer to be enabled and its object active, whereas
        /// Unity's isVisible asks whether any camera renders the object.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Projector : Behaviour
    {
        public Material material;
        public float aspectRatio = 1;
        public float orthographicSize = 10;
    }

    public static class Graphics
    {
        public static void Blit(RenderTexture source, RenderTexture dest)
        {
            Blit(source, dest, null);
        }

        public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
        {
            PlayerLoop.record.Add("Blit " + Size(source) + " -> " + Size(dest) + (mat != null ? " " + mat.name : ""));
        }

        static string Size(RenderTexture t)
        {
            return t == null ? "screen" : t.width + "x" + t.height;
        }

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count, MaterialPropertyBlock properties)
        {
            PlayerLoop.record.Add("DrawMeshInstanced " + mesh.name + " " + material.name + " x" + count);
        }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { PlayerLoop.record.Add("DrawLine " + from + " " + to + " " + color); }
        public static void DrawCube(Vector3 center, Vector3 size) { PlayerLoop.record.Add("DrawCube " + center + " " + size + " " + color); }
        public static void DrawWireSphere(Vector3 center, float radius) { PlayerLoop.record.Add("DrawWireSphere " + center + " " + radius.ToString(CultureInfo.InvariantCulture) + " " + color); }
    }

    public static class GUILayout
    {
        // True when the host asked, for this frame, to click a button with this text.
        public static bool Button(string text)
        {
            PlayerLoop.record.Add("Button " + text);
            return PlayerLoop.clicks.Contains(text);
        }

        public static void Label(string text) { PlayerLoop.record.Add("Label " + text); }
    }
}
