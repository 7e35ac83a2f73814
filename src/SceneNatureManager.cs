/*
 * Pushes scene-wide light and fog settings from inspector fields into global shader properties and
 * keywords, and switches a bloom setup on or off. Start or UpdateTarget settles the main camera
 * and character, shares them through WaterCore's static fields, then RefreshNatureProperties
 * applies fog, light and bloom in that order. With bloom on, a child camera renders the
 * _bloomMaskLayers layers on black into a pooled half-size texture that the main camera's
 * PostProcessingBehaviour gets as its mask; turning bloom off or disabling the component gives
 * these back.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class SceneNatureManager : MonoBehaviour {

    public Transform m_CharacterTrans;

    #region CustomLight

    [Space(50)]
    public Color 太阳光颜色 = Color.white;
    public Vector3 太阳光方向 = new Vector3(0f,1f,2f);
    [Range(0, 1)]
    public float 高光受角色影响权重;
    [Range(0, 2)]
    public float 整体高光强度;
    public Color 整体环境光 = Color.white;

    /// <summary>
    /// Writes the target's position to _CustomBindLightPos once, so later movement is not followed
    /// here, then applies every setting again, rebuilding the bloom mask at the new camera's size.
    /// </summary>
    public void UpdateTarget(Transform target, Camera mainCam)
    {
        m_CharacterTrans = target;
        Shader.SetGlobalVector("_CustomBindLightPos", m_CharacterTrans.position);

        WaterCore.mCharacterTrans = m_CharacterTrans;
        m_MainCam = mainCam;
        WaterCore.mMainCam = m_MainCam;

        RefreshNatureProperties();
    }

    /// <summary>
    /// With no main camera at all, extended fog is switched off and the component disables itself,
    /// so no light, area fog or bloom settings are sent. The character goes to WaterCore only when
    /// nothing has set it there yet.
    /// </summary>
    void Start()
    {
        if (m_MainCam == null)
        {
            m_MainCam = Camera.main;
            if (m_MainCam == null)
            {
                Shader.EnableKeyword("EXTEND_FOG_OFF");
                Shader.DisableKeyword("EXTEND_FOG_ON");
                this.enabled = false;
                return;
            }
        }

        if (m_CharacterTrans != null && WaterCore.mCharacterTrans == null)
        {
            WaterCore.mCharacterTrans = m_CharacterTrans;
        }

        RefreshNatureProperties();
    }

    public void RefreshNatureProperties()
    {
        SetExtendFog();
        SetCustomLight();
        SetBloomToggle();
    }

    void OnDisable()
    {
        ReleaseBloomMaskContext();
    }

    void SetCustomLight()
    {
        // Colors go out as vectors, RGBA as xyzw; the direction is sent as given, without
        // normalizing.
        Shader.SetGlobalVector("_CustomLightColor", 太阳光颜色);
        Shader.SetGlobalVector("_CustomLightDirection", 太阳光方向);
        Shader.SetGlobalFloat("_CharacterPointLightWeight", 高光受角色影响权重);
        Shader.SetGlobalFloat("_HighLightScale", 整体高光强度);
        Shader.SetGlobalVector("_AmbientColor", 整体环境光);
    }

    #endregion

    #region ExtendFog

    [Space(50)]
    public bool 启用雾效;
    public Color 雾效颜色;
    public float 开始雾效距离 = 50.0f;
    public float 过渡结束距离 = 200.0f;
    public float 高度雾界限;
    public float 高度雾过渡长度 = 10;

    [Space(20)]
    public bool 开启区域雾;
    [Header("(注意不要修改Size！固定为3)")]
    public AreaFog[] 最多支持三个区域 = new AreaFog[3];
    /// <summary>
    /// Settings for one spherical fog region; its distance and height fields are packed the same
    /// way as the global fog's.
    /// </summary>
    [System.Serializable]
    public class AreaFog
    {
        public Color 区域雾颜色 = Color.white;
        public float 开始雾效距离 = 50.0f;
        public float 过渡结束距离 = 200.0f;
        public float 高度雾界限;
        public float 高度雾过渡长度 = 10;
        public Vector3 区域雾中心位置;
        public float 区域雾半径;
        public float 区域雾边界过渡长度;
    }

    /// <summary>
    /// Keywords are switched in ON/OFF pairs so one of each pair is enabled for shaders. Global fog
    /// packs into one Vector4 as (开始雾效距离, 过渡结束距离, 高度雾界限, 高度雾过渡长度); the defaults with a limit of 0
    /// give (50, 200, 0, 10). Area values are sent only while both toggles are on, and the three
    /// slots map to properties suffixed 1, 2 and 3.
    /// </summary>
    void SetExtendFog()
    {
        if (启用雾效)
        {
            Shader.EnableKeyword("EXTEND_FOG_ON");
            Shader.DisableKeyword("EXTEND_FOG_OFF");

            Shader.SetGlobalColor("_eFogColor", 雾效颜色);
            Vector4 fogParas = new Vector4(开始雾效距离, 过渡结束距离, 高度雾界限, 高度雾过渡长度);
            Shader.SetGlobalVector("_eFogParameters", fogParas);
            if (开启区域雾)
            {
                Shader.EnableKeyword("AREA_FOG_ON");
                Shader.DisableKeyword("AREA_FOG_OFF");

                Shader.SetGlobalColor("_eAreaFogColor1", 最多支持三个区域[0].区域雾颜色);
                Vector4 oneFogPara = new Vector4(最多支持三个区域[0].开始雾效距离, 最多支持三个区域[0].过渡结束距离, 最多支持三个区域[0].高度雾界限, 最多支持三个区域[0].高度雾过渡长度);
                Shader.SetGlobalVector("_eFogParameters1", oneFogPara);
                // Center and radius share one Vector4, with the radius in w.
                Vector4 oneAreaPos = new Vector4(最多支持三个区域[0].区域雾中心位置.x, 最多支持三个区域[0].区域雾中心位置.y, 最多支持三个区域[0].区域雾中心位置.z, 最多支持三个区域[0].区域雾半径);
                Shader.SetGlobalVector("_eAreaFogPos1", oneAreaPos);

                Shader.SetGlobalColor("_eAreaFogColor2", 最多支持三个区域[1].区域雾颜色);
                Vector4 twoFogPara = new Vector4(最多支持三个区域[1].开始雾效距离, 最多支持三个区域[1].过渡结束距离, 最多支持三个区域[1].高度雾界限, 最多支持三个区域[1].高度雾过渡长度);
                Shader.SetGlobalVector("_eFogParameters2", twoFogPara);
                Vector4 twoAreaPos = new Vector4(最多支持三个区域[1].区域雾中心位置.x, 最多支持三个区域[1].区域雾中心位置.y, 最多支持三个区域[1].区域雾中心位置.z, 最多支持三个区域[1].区域雾半径);
                Shader.SetGlobalVector("_eAreaFogPos2", twoAreaPos);

                Shader.SetGlobalColor("_eAreaFogColor3", 最多支持三个区域[2].区域雾颜色);
                Vector4 threeFogPara = new Vector4(最多支持三个区域[2].开始雾效距离, 最多支持三个区域[2].过渡结束距离, 最多支持三个区域[2].高度雾界限, 最多支持三个区域[2].高度雾过渡长度);
                Shader.SetGlobalVector("_eFogParameters3", threeFogPara);
                Vector4 threeAreaPos = new Vector4(最多支持三个区域[2].区域雾中心位置.x, 最多支持三个区域[2].区域雾中心位置.y, 最多支持三个区域[2].区域雾中心位置.z, 最多支持三个区域[2].区域雾半径);
                Shader.SetGlobalVector("_eAreaFogPos3", threeAreaPos);

                // Each edge fade is clamped to [0, radius]: an area of radius 5 with fade 8 sends
                // 5. The w slot is set to 0.
                Vector4 areaFadeLength = new Vector4(Mathf.Clamp(最多支持三个区域[0].区域雾边界过渡长度, 0, 最多支持三个区域[0].区域雾半径), Mathf.Clamp(最多支持三个区域[1].区域雾边界过渡长度, 0, 最多支持三个区域[1].区域雾半径), Mathf.Clamp(最多支持三个区域[2].区域雾边界过渡长度, 0, 最多支持三个区域[2].区域雾半径), 0f);
                Shader.SetGlobalVector("_eAreasFadeLength", areaFadeLength);
            }
            else
            {
                Shader.EnableKeyword("AREA_FOG_OFF");
                Shader.DisableKeyword("AREA_FOG_ON");
            }
        }
        else
        {
            Shader.EnableKeyword("EXTEND_FOG_OFF");
            Shader.DisableKeyword("EXTEND_FOG_ON");
        }
    }

    /// <summary>
    /// Draws each fog area as a wire sphere in its own fog color in the Scene view while area fog
    /// is on.
    /// </summary>
    void OnDrawGizmos()
    {
        if (开启区域雾)
        {
            Gizmos.color = 最多支持三个区域[0].区域雾颜色;
            Gizmos.DrawWireSphere(最多支持三个区域[0].区域雾中心位置, 最多支持三个区域[0].区域雾半径);
            Gizmos.color = 最多支持三个区域[1].区域雾颜色;
            Gizmos.DrawWireSphere(最多支持三个区域[1].区域雾中心位置, 最多支持三个区域[1].区域雾半径);
            Gizmos.color = 最多支持三个区域[2].区域雾颜色;
            Gizmos.DrawWireSphere(最多支持三个区域[2].区域雾中心位置, 最多支持三个区域[2].区域雾半径);
        }
    }

    #endregion

    #region Bloom

    [Space(50)]
    public bool 开启泛光;
    public PostProcessingProfile m_Profile;
    public string m_BloomMaskLayer;
    public string[] _bloomMaskLayers;
    /// <summary>
    /// Pooled half-size texture the mask camera renders into; null while bloom is off.
    /// </summary>
    RenderTexture m_BloomMask;
    Camera m_MaskCam;
    Camera m_MainCam;
    PostProcessingBehaviour m_PP;
    public Shader shader4pp;

    void SetBloomToggle()
    {
        if (开启泛光)
        {
            InitBloomMaskContext();
        }
        else
        {
            ReleaseBloomMaskContext();
        }
    }

    /// <summary>
    /// Nothing happens without a profile. The PostProcessingBehaviour comes from the main camera,
    /// added there if missing, or from this object when no camera is known. The mask format prefers
    /// single-channel R8, then RHalf, else Default.
    /// </summary>
    void InitBloomMaskContext()
    {
        if (m_Profile == null)
        {
            return;
        }

        if (m_PP == null)
        {
            if (m_MainCam == null)
            {
                m_PP = GetComponent<PostProcessingBehaviour>();
            }
            else
            {
                m_PP = m_MainCam.GetComponent<PostProcessingBehaviour>();
                if (m_PP == null)
                {
                    m_PP = m_MainCam.gameObject.AddComponent<PostProcessingBehaviour>();
                }
            }

            if (m_PP == null) { return; }
        }

        m_PP.profile = m_Profile;
        m_PP.enabled = true;

        RenderTextureFormat rtFormat = RenderTextureFormat.Default;
        if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.R8))
        {
            rtFormat = RenderTextureFormat.R8;
        }
        else if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RHalf))
        {
            rtFormat = RenderTextureFormat.RHalf;
        }

        // The mask is half the main camera's resolution in each axis: 1280x720 gives 640x360; a
        // refresh gives the last one back to the pool first.
        if (m_BloomMask)
        {
            RenderTexture.ReleaseTemporary(m_BloomMask);
        }
        m_BloomMask = RenderTexture.GetTemporary(m_MainCam.pixelWidth >> 1, m_MainCam.pixelHeight >> 1, 0, rtFormat);

        // Made once as a child of the main camera with its settings copied, so it follows the main
        // view; later calls only point it at the new texture.
        if (m_MaskCam == null)
        {
            GameObject bloomMask = new GameObject("CameraForPPMask");
            bloomMask.transform.SetParent(m_MainCam.transform);
            bloomMask.transform.position = m_MainCam.transform.position;
            bloomMask.transform.rotation = m_MainCam.transform.rotation;
            m_MaskCam = bloomMask.AddComponent<Camera>();
            m_MaskCam.CopyFrom(m_MainCam);
            m_MaskCam.cullingMask = LayerMask.GetMask(_bloomMaskLayers);
            m_MaskCam.clearFlags = CameraClearFlags.SolidColor;
            m_MaskCam.backgroundColor = Color.black;
        }

        m_MaskCam.targetTexture = m_BloomMask;
        m_MaskCam.enabled = true;

        m_PP.SetMaskTex(m_BloomMask);

        // With shader4pp set, each object is drawn with the shader4pp subshader whose RenderType
        // tag matches its own, and objects with no match are left out of the mask.
        if (shader4pp != null)
        {
            m_MaskCam.SetReplacementShader(shader4pp, "RenderType");
        }

        // HDR stays on for the main camera while bloom runs and is turned off again on release.
        m_MainCam.allowHDR = true;

        m_PP.enabled = true;
    }

    /// <summary>
    /// Returns at once unless a profile is set and a PostProcessingBehaviour was found earlier, so
    /// turning bloom off before it was ever on changes nothing. The mask camera object is
    /// destroyed, so a later enable builds a new one once Unity reports it as null.
    /// </summary>
    void ReleaseBloomMaskContext()
    {
        if (m_Profile == null || m_PP == null)
        {
            return;
        }

        m_PP.enabled = false;
        m_MainCam.allowHDR = false;

        if (m_MaskCam)
        {
            Destroy(m_MaskCam.gameObject);
        }

        if (m_BloomMask)
        {
            RenderTexture.ReleaseTemporary(m_BloomMask);
            m_BloomMask = null;
        }
    }

    #endregion
}
