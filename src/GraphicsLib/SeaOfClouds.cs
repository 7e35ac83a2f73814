/*
 * Renders a set of child quad cards as a cloud layer in one of four 工作模式 values, and in play mode
 * turns each card to face away from the main camera every frame. Start collects every child
 * Renderer with its original shared material and mesh; OnValidate then reapplies the mode. It
 * first restores those originals, then hides children, builds an instanced material and matrix
 * array, or swaps in one shared material plus per-material quads with baked UVs. Shader globals
 * carry colour, fade and soft-edge values, and the soft-edge value also sets the main camera's
 * depth texture mode and a material keyword. The GUI buttons change the fields and rerun
 * OnValidate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GraphicsLib
{
    //[MOD-SeaOfClouds] + [云海]
    [ExecuteInEditMode]
    public class SeaOfClouds : MonoBehaviour
    {
        /// <summary>
        /// Vector property read from each card's material; it is sent per instance in instancing
        /// mode, and in dynamic batching it is baked into mesh UVs and reset to identity on the
        /// shared copy.
        /// </summary>
        protected const string MAIN_TEX_SCALE_OFFSET = "_MainTexScaleOffset";
        protected const string SEA_OF_CLOUDS_SOFT_EDGE = "SEA_OF_CLOUDS_SOFT_EDGE";

        [SerializeField]
        [Tooltip("游戏内显示参数调整界面")]
        protected bool 显示程序界面 = false;

        [Space(10)]
        [SerializeField]
        [Tooltip("支持调整整体色调和不透明度")]
        protected Color 色调 = Color.white;

        [SerializeField]
        [Tooltip("整体亮度")]
        [Range(0, 2)]
        protected float 亮度 = 1;

        [Space(10)]
        [SerializeField]
        [Tooltip("半径范围内的云片透明度会更高，距离摄像机越近，云片透明度越高")]
        [Range(0, 100)]
        protected float 淡变半径 = 25;

        [SerializeField]
        [Tooltip("变淡指数越高，变淡速度越快")]
        [Range(0, 10)]
        protected float 变淡指数 = 1.5f;

        [Space(10)]
        [SerializeField]
        [Tooltip("程序决定，美术可不关心")]
        protected WorkMode 工作模式 = WorkMode.动态批处理;

        [Space(10)]
        [SerializeField]
        [Tooltip("当云片与山体有穿插时，时候需要淡化穿插边界，越高越柔和\n性能大头，建议移动平台设置为 0")]
        [Range(0, 2.99f)]
        protected float 柔化穿插交界 = 0;

        //记录与当前工作模式无关的上一个模式，当工作模式临时切换为不显示时，用于恢复正确的模式
        protected WorkMode mLastWorkMode = WorkMode.不显示;

        protected int mCloudCnt = 0;
        /// <summary>
        /// Instancing state: a material copy with instancing on, the first card's mesh, and a
        /// property block holding one scale/offset vector per card; it is only valid while
        /// mEnableGPUInstancing is true.
        /// </summary>
        protected bool mEnableGPUInstancing = false;
        protected Mesh mInstancedMesh;
        protected Material mInstancedMat;
        protected MaterialPropertyBlock mInstancedProps;

        protected bool mEnableDynamicBatching = false;
        protected Material mDynamicMat;

        /// <summary>
        /// Index-aligned arrays, one slot per collected card; the materials and meshes are the
        /// originals captured by CollectClouds and restored before every mode change.
        /// </summary>
        protected Renderer[] mCloudRenderers = new Renderer[0];
        protected Material[] mCloudMats = new Material[0];
        protected Mesh[] mCloudMeshes = new Mesh[0];
        protected Matrix4x4[] mInstancedMatrixs = new Matrix4x4[0];
        /// <summary>
        /// Keyed by a card's original material; each value is a quad with that material's texture
        /// scale/offset baked into its UVs, so cards sharing a material share one mesh.
        /// </summary>
        protected Dictionary<Material, Mesh> mDynamicMeshes = new Dictionary<Material, Mesh>();

        protected void Start()
        {
            // The GUI callback is registered only in play mode; CollectClouds must run before
            // OnValidate so the originals are captured before any material or mesh is swapped.
            if (Application.isPlaying)
             DemoGUIWindow_Primary.instance.AddOrRemoveGUIFunc(this, OnGUIFunc, true);

            CollectClouds();
            OnValidate();
        }

        protected void Update()
        {
            // Rotation runs before the instanced draw so the matrices it writes are the current
            // frame's.
            if (Application.isPlaying)
            {
                if (Camera.main != null) RotateTo(Camera.main.transform);
                DrawInstanceds();
            }
        }

        protected void OnValidate()
        {
            // Unity also calls this on inspector edits, where arrays may still be empty; restoring
            // first lets each Setup step read the original materials, which the dynamic mesh cache
            // uses as keys.
            RestoreMatsAndMeshes();

            DownwardWorkMode();
            SetupHiding();
            SetupGPUInstancing();
            SetupDynamicBatching();
            SetupSoftEdge();

            // Brightness scales only RGB, not alpha: 亮度 1.5 with 色调 (1, 0.5, 0.5, 0.8) gives (1.5,
            // 0.75, 0.75, 0.8).
            Shader.SetGlobalVector("gSeaOfCloudsColor", new Vector4(亮度 * 色调.r, 亮度 * 色调.g, 亮度 * 色调.b, 色调.a));
            Shader.SetGlobalFloat("gSeaOfCloudsFadeDist", 淡变半径);
            Shader.SetGlobalFloat("gSeaOfCloudsFadePow", 变淡指数);
            Shader.SetGlobalFloat("gSeaOfCloudsSoftEdge", Mathf.Max(0, 3 - 柔化穿插交界));
        }

        protected void OnDrawGizmos()
        {
        }

        protected void OnGUIFunc()
        {
            if (!显示程序界面) return;

            // The toggle remembers the mode it hid so a second press returns to it; from 动态批处理 one
            // press stores 动态批处理 and sets 不显示, the next press restores it. If the mode was already
            // 不显示 with nothing stored, it stays 不显示.
            string text = "显示/隐藏云海";
            if (GUILayout.Button(text))
            {
                if (工作模式 == WorkMode.不显示)
                    工作模式 = mLastWorkMode;
                else
                {
                    mLastWorkMode = 工作模式;
                    工作模式 = WorkMode.不显示;
                }
                OnValidate();
            }

            text = WorkMode.不合批.ToString() + "云海";
            if (工作模式 == WorkMode.不合批) text += " √";
            if (GUILayout.Button(text))
            {
                工作模式 = WorkMode.不合批;
                OnValidate();
            }

            text = WorkMode.动态批处理.ToString() + "云海";
            if (工作模式 == WorkMode.动态批处理) text += " √";
            if (GUILayout.Button(text))
            {
                工作模式 = WorkMode.动态批处理;
                OnValidate();
            }

            text = WorkMode.硬件实例化.ToString() + "云海";
            // The button still switches to 硬件实例化 here; DownwardWorkMode inside OnValidate then
            // drops it back to 动态批处理.
            if (!SystemInfo.supportsInstancing) text += "（机器不支持）";
            if (工作模式 == WorkMode.硬件实例化) text += " √";
            if (GUILayout.Button(text))
            {
                工作模式 = WorkMode.硬件实例化;
                OnValidate();
            }

            text = "柔化穿插交界";
            if (GUILayout.Button(text))
            {
                // Toggles between 0 and 2.5, which OnValidate turns into a global of 3 or 0.5 and
                // the depth texture off or on.
                if (柔化穿插交界 == 0)
                    柔化穿插交界 = 2.5f;
                else
                    柔化穿插交界 = 0;

                OnValidate();
            }
        }

        protected void CollectClouds()
        {
            // The true argument includes inactive children, which matters because hiding modes
            // deactivate them; a Renderer on this object itself is included too.
            mCloudRenderers = gameObject.GetComponentsInChildren<Renderer>(true);
            mCloudCnt = mCloudRenderers.Length;
            mCloudMats = new Material[mCloudCnt];
            mCloudMeshes = new Mesh[mCloudCnt];
            for (int i = 0; i < mCloudCnt; i++)
            {
                Renderer render = mCloudRenderers[i];
                mCloudMats[i] = render.sharedMaterial;

                // A missing MeshFilter leaves that card's mesh slot null, and every later mesh
                // step skips such cards.
                MeshFilter mf = render.GetComponent<MeshFilter>();
                //注意，不显示时需要 CollectClouds，有些子对象会不存在 meshfilter
                if (mf != null)
                {
                    mCloudMeshes[i] = mf.sharedMesh;
                }
            }
        }

        protected void RotateTo(Transform targetTrans)
        {
            if (targetTrans != null)
            {
                for (int i = 0, imax = mCloudRenderers.Length; i < imax; i++)
                {
                    Renderer render = mCloudRenderers[i];
                    // In instancing mode the child cards are deactivated and so never visible, so
                    // the mode check is what keeps their transforms and matrices updated; in other
                    // modes off-screen cards are skipped.
                    if (render != null && (render.isVisible || mEnableGPUInstancing))
                    {
                        Transform t = render.transform;
                        t.up = Vector3.up;
                        // Forward points from the camera to the card: a card at (0,0,10) with the
                        // camera at the origin gets forward (0,0,1).
                        t.forward = (t.position - targetTrans.position).normalized;

                        if (mEnableGPUInstancing)
                        {
                            mInstancedMatrixs[i] = t.localToWorldMatrix;
                        }
                    }
                } 
            }
        }

        protected void SetChildActive(bool val)
        {
            Transform trans = transform;
            // Only direct children are toggled; deeper objects follow through their parent's
            // active state.
            for (int i = 0, imax = trans.childCount; i < imax; i++)
            {
                Transform t = trans.GetChild(i);
                t.gameObject.SetActive(val);
            }
        }

        protected void RestoreMatsAndMeshes()
        {
            // Swapped materials and meshes exist only in play mode, so in edit mode nothing needs
            // undoing.
            if (!Application.isPlaying)
                return;

            int cnt = mCloudRenderers.Length;
            if (mCloudMats.Length == cnt && mCloudMeshes.Length == cnt)
            {
                for (int i = 0; i < cnt; i++)
                {
                    Renderer render = mCloudRenderers[i];
                    if (render != null)
                    {
                        render.sharedMaterial = mCloudMats[i];

                        MeshFilter mf = render.GetComponent<MeshFilter>();
                        if (mf != null)
                        {
                            mf.sharedMesh = mCloudMeshes[i];
                        }
                    }
                }
            }
        }

        protected void DownwardWorkMode()
        {
            // This rewrites the serialized field itself, so the fallback stays after the check.
            if (工作模式 == WorkMode.硬件实例化 && !SystemInfo.supportsInstancing)
            {
                工作模式 = WorkMode.动态批处理;
            }
        }

        protected void SetupHiding()
        {
            // In 硬件实例化 the cards are drawn by DrawMeshInstanced instead, so their own renderers
            // are turned off to avoid drawing twice.
            bool hide = 工作模式 == WorkMode.不显示 || 工作模式 == WorkMode.硬件实例化;
            SetChildActive(!hide);
        }

        protected void SetupGPUInstancing()
        {
            if (!Application.isPlaying)
                return;

            mEnableGPUInstancing = 工作模式 == WorkMode.硬件实例化;
            if (!mEnableGPUInstancing)
                return;
            CheckInstancingMats();

            // Values from the last setup are dropped each time; the matrix array starts zeroed and
            // RotateTo fills it on the next Update.
            mInstancedMesh = null;
            if (mInstancedMat != null) Destroy(mInstancedMat);
            mInstancedMat = null;
            mInstancedMatrixs = new Matrix4x4[mCloudCnt];
            mInstancedProps = new MaterialPropertyBlock();
            if (mCloudCnt > 0)
            {
                // Every instance is drawn with the first card's mesh and a copy of its material;
                // only the per-card scale/offset vector differs between instances.
                MeshFilter mf = mCloudRenderers[0].gameObject.GetComponent<MeshFilter>();
                if (mf)
                {
                     mInstancedMesh = mf.sharedMesh;
                }

                mInstancedMat = new Material(mCloudRenderers[0].sharedMaterial);
                mInstancedMat.enableInstancing = true;
                mInstancedMat.renderQueue = 2999;

                // Cards with a null renderer or material keep a zero vector in their slot.
                Vector4[] mainTexScaleOffset = new Vector4[mCloudCnt];
                for (int i = 0; i < mCloudCnt; i++)
                {
                    Renderer r = mCloudRenderers[i];
                    if (r != null)
                    {
                        Material mat = r.sharedMaterial;
                        if (mat != null)
                            mainTexScaleOffset[i] = mat.GetVector(MAIN_TEX_SCALE_OFFSET);
                    }
                }
                mInstancedProps.SetVectorArray(MAIN_TEX_SCALE_OFFSET, mainTexScaleOffset);
            }
        }

        /// <summary>
        /// Runs only in the editor and only checks whether at least one original material has
        /// instancing enabled.
        /// </summary>
        protected void CheckInstancingMats()
        {
            if (Application.isEditor)
            {
                bool hasInstancingMat = false;
                for (int i = 0, imax = mCloudMats.Length; i < imax; i++)
                {
                    Material mat = mCloudMats[i];
                    if (mat != null && mat.enableInstancing)
                    {
                        hasInstancingMat = true;
                        break;
                    }
                }

                if (!hasInstancingMat)
                    Debug.LogError("警告，没有检测到勾选 GPUInstancing 材质，Unity 默认设置下会剔除 GPUInstancing 变种");
            }
        }

        /// <summary>
        /// Issues one instanced draw per frame covering every collected card; the matrix array is
        /// sized to the full card count, so slots for null or skipped renderers stay at their last
        /// value or zero. With no mesh on the first card, nothing is drawn.
        /// </summary>
        protected void DrawInstanceds()
        {
            if (mEnableGPUInstancing && mInstancedMesh != null)
            {
                Graphics.DrawMeshInstanced(mInstancedMesh, 0, mInstancedMat, mInstancedMatrixs, mInstancedMatrixs.Length, mInstancedProps);
            }
        }

        protected void SetupDynamicBatching()
        {
            if (!Application.isPlaying)
                return;

            // Called after RestoreMatsAndMeshes, so each sharedMaterial read below is the card's
            // original.
            mEnableDynamicBatching = 工作模式 == WorkMode.动态批处理;
            if (!mEnableDynamicBatching)
                return;

            // The last setup's copies are no longer on any card once the originals are restored.
            if (mDynamicMat != null) Destroy(mDynamicMat);
            foreach (Mesh mesh in mDynamicMeshes.Values) Destroy(mesh);
            mDynamicMat = null;
            mDynamicMeshes.Clear();

            for (int i = 0; i < mCloudCnt; i++)
            {
                Renderer r = mCloudRenderers[i];
                if (r != null)
                {
                    Material mat = r.sharedMaterial;
                    if (mat != null)
                    {
                        // One copy, taken from the first card with a material, is shared by every
                        // card so they can batch together; its own texture transform is reset to
                        // identity because each mesh carries it instead.
                        if (mDynamicMat == null)
                        {
                            mDynamicMat = new Material(mat);
                            mDynamicMat.enableInstancing = false;
                            mDynamicMat.SetVector(MAIN_TEX_SCALE_OFFSET, new Vector4(1, 1, 0, 0));
                            mDynamicMat.mainTextureScale = Vector2.one;
                            mDynamicMat.mainTextureOffset = Vector2.zero;
                        }
                        r.sharedMaterial = mDynamicMat;

                        if (!mDynamicMeshes.ContainsKey(mat))
                        {
                            mDynamicMeshes[mat] = CreateDynamicMesh(mat);
                        }

                        MeshFilter mf = r.GetComponent<MeshFilter>();
                        if (mf != null)
                        {
                            mf.sharedMesh = mDynamicMeshes[mat];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a unit quad centred on the origin in the XY plane, with two triangles over
        /// vertices 0,1,2 and 1,0,3.
        /// </summary>
        protected Mesh CreateDynamicMesh(Material mat)
        {
            Vector4 st = Vector4.zero;
            // Falls back to the material's main texture scale and offset when the vector property
            // is absent.
            if (mat.HasProperty(MAIN_TEX_SCALE_OFFSET))
            {
                st = mat.GetVector(MAIN_TEX_SCALE_OFFSET);
            }
            else
            {
                Vector2 scale = mat.mainTextureScale;
                Vector2 offset = mat.mainTextureOffset;
                st.x = scale.x;
                st.y = scale.y;
                st.z = offset.x;
                st.w = offset.y;
            }

            int cnt = 4;
            Vector3[] vertexs = new Vector3[cnt];
            vertexs[0] = new Vector3(-0.5f, -0.5f);
            vertexs[1] = new Vector3(+0.5f, +0.5f);
            vertexs[2] = new Vector3(+0.5f, -0.5f);
            vertexs[3] = new Vector3(-0.5f, +0.5f);
            int[] indexes = new int[] { 0, 1, 2, 1, 0, 3 };
            Vector2[] uvs = new Vector2[cnt];
            uvs[0] = new Vector2(0f, 0f);
            uvs[1] = new Vector2(1f, 1f);
            uvs[2] = new Vector2(1f, 0f);
            uvs[3] = new Vector2(0f, 1f);
            for (int i = 0; i < cnt; i++)
            {
                // The scale/offset is baked in as uv*scale+offset: with (2, 2, 0.5, 0) the corner
                // (1,1) becomes (2.5, 2).
                uvs[i].x = uvs[i].x * st.x + st.z;
                uvs[i].y = uvs[i].y * st.y + st.w;
            }

            Mesh mesh = new Mesh();
            mesh.vertices = vertexs;
            mesh.triangles = indexes;
            mesh.uv = uvs;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();

            mesh.name = "DynamicMesh_" + mat.name;
            return mesh;
        }

        protected void SetupSoftEdge()
        {
            // Any value above 0 needs the depth texture; the camera is only written when its mode
            // differs, so the log appears only on a real change.
            DepthTextureMode mode = 柔化穿插交界 > 0 ? DepthTextureMode.Depth : DepthTextureMode.None;
            Camera cam = Camera.main;
            if (cam != null && cam.depthTextureMode != mode)
            {
                cam.depthTextureMode = mode;
                if (Application.isPlaying)
                    Debug.Log("云海柔化穿插交界开启了渲染深度贴图模式，注意性能，建议移动平台默认关闭，玩家主动开启");
            }
            // Runs after the Setup steps so the instanced and dynamic copies just created get the
            // keyword as well.
            UpdateSoftEdgeKeyword(mode == DepthTextureMode.Depth);
        }

        protected void UpdateSoftEdgeKeyword(bool val)
        {
            // The keyword is set on the original materials and on both copies, so it also holds
            // after a later restore or mode switch.
            for (int i = 0, imax = mCloudMats.Length; i < imax; i++)
            {
                SetMatSoftEdgeKeyword(mCloudMats[i], val);
            }
            SetMatSoftEdgeKeyword(mInstancedMat, val);
            SetMatSoftEdgeKeyword(mDynamicMat, val);
        }

        protected void SetMatSoftEdgeKeyword(Material mat, bool enable)
        {
            if (mat != null)
            {
                if (enable)
                    mat.EnableKeyword(SEA_OF_CLOUDS_SOFT_EDGE);
                else
                    mat.DisableKeyword(SEA_OF_CLOUDS_SOFT_EDGE);
            }
        }

        /// <summary>
        /// 不显示 is 0, which is also the initial value of mLastWorkMode.
        /// </summary>
        public enum WorkMode
        {
            不显示 = 0,
            不合批,
            动态批处理,
            硬件实例化,
        }
    }
}
