/*
 * Sets a water material's quality keywords and, at High, runs two extra cameras rendering
 * half-size pooled textures: one of _underWaterLayers bound to _SceneUnderWater, one of
 * _reflectionLayers bound to _SkyTex. The main camera and character come through static fields
 * that SceneNatureManager can fill, or Camera.main at Start. Each frame Update checks whether the
 * character stands in one of the listed water spheres; if so it mirrors the main camera about that
 * sphere center's height, otherwise it stops the reflection. OnDisable frees both cameras and
 * textures and clears the stored level.
 */
using UnityEngine;
using System;

public class WaterCore : MonoBehaviour
{
    /// <summary>
    /// Last applied level; -1 means none, so the next call with any WaterQuality level applies.
    /// </summary>
    private int mQuality = -1;
    public WaterQuality waterQuality;

    private Material mWaterMat;

    #region Refraction

    RenderTexture mSceneUnderWater;
    Camera mCamForRefraction;
    public string[] _underWaterLayers;

    #endregion

    #region Reflection

    RenderTexture mReflectionRT;
    Camera mCamForReflection;
    public string[] _reflectionLayers;

    [Serializable]
    public class WaterSurfacePosition
    {
        public Vector3 center;
        public float radius;
        [HideInInspector]
        public float radiusSq;
    }

    public WaterSurfacePosition[] mWaterSurfacePositions;

    float mCurrentMirrorHeight;
    /// <summary>
    /// Static, so every WaterCore shares it and SceneNatureManager writes it.
    /// </summary>
    public static Transform mCharacterTrans;

    #endregion

    public Shader mShaderLowForReflection;

    public static Camera mMainCam;

    void Start()
    {
        if (mMainCam == null)
        {
            mMainCam = Camera.main;
            if (mMainCam == null)
            {
                this.enabled = false;
                return;
            }
        }

        // Renderer.material gives this renderer its own material copy, so keyword changes touch
        // only this water.
        mWaterMat = GetComponent<Renderer>().material;

        SetWaterQuality((int)waterQuality);

        if (mWaterSurfacePositions != null && mWaterSurfacePositions.Length > 0)
        {
            for (int i = 0; i < mWaterSurfacePositions.Length; ++i)
            {
                mWaterSurfacePositions[i].radiusSq = mWaterSurfacePositions[i].radius * mWaterSurfacePositions[i].radius;
            }
        }
    }

    void ReleaseWater()
    {
        RefractionOff();
        ReflectionOff();
        mQuality = -1;
    }

    void OnDisable()
    {
        ReleaseWater();
    }

    /// <summary>
    /// Only High builds the refraction and reflection cameras; Medium and Low differ only in
    /// keyword and remove both. Asking for the current level returns early, so RefractionOn and
    /// ReflectionOn are not run twice in a row.
    /// </summary>
    public void SetWaterQuality(int level)
    {
        if (mQuality == level)
        {
            return;
        }

        if (level == (int)WaterQuality.High)
        {
            RefractionOn();
            ReflectionOn();
            mWaterMat.DisableKeyword("PERFORMANCE_LOW");
            mWaterMat.DisableKeyword("PERFORMANCE_MIDDLE");
            mWaterMat.EnableKeyword("PERFORMANCE_HIGH");
        }
        else if (level == (int)WaterQuality.Medium)
        {
            mWaterMat.DisableKeyword("PERFORMANCE_LOW");
            mWaterMat.DisableKeyword("PERFORMANCE_HIGH");
            mWaterMat.EnableKeyword("PERFORMANCE_MIDDLE");
            RefractionOff();
            ReflectionOff();
        }
        else
        {
            mWaterMat.DisableKeyword("PERFORMANCE_MIDDLE");
            mWaterMat.DisableKeyword("PERFORMANCE_HIGH");
            mWaterMat.EnableKeyword("PERFORMANCE_LOW");
            RefractionOff();
            ReflectionOff();
        }

        mQuality = level;
    }

    void RefractionOn()
    {
        // Half the main camera's size with a 16-bit depth buffer: 1920x1080 gives 960x540.
        mSceneUnderWater = RenderTexture.GetTemporary(mMainCam.pixelWidth >> 1, mMainCam.pixelHeight >> 1, 16, RenderTextureFormat.Default);

        if (mCamForRefraction == null)
        {
            GameObject goCam = new GameObject("CamForRefraction");
            // Parented to the main camera, so it moves and turns with it without per-frame
            // updates.
            goCam.transform.SetParent(mMainCam.transform);
            goCam.transform.position = mMainCam.transform.position;
            goCam.transform.rotation = mMainCam.transform.rotation;
            mCamForRefraction = goCam.AddComponent<Camera>();
            mCamForRefraction.CopyFrom(mMainCam);
            mCamForRefraction.cullingMask = LayerMask.GetMask(_underWaterLayers);
            mCamForRefraction.clearFlags = CameraClearFlags.SolidColor;
            mCamForRefraction.backgroundColor = Color.black;
        }

        if (mWaterMat != null)
        {
            mWaterMat.SetTexture("_SceneUnderWater", mSceneUnderWater);
        }

        mCamForRefraction.targetTexture = mSceneUnderWater;
        mCamForRefraction.enabled = true;
    }

    void RefractionOff()
    {
        if (mCamForRefraction != null)
        {
            Destroy(mCamForRefraction.gameObject);
        }

        if (mSceneUnderWater != null)
        {
            RenderTexture.ReleaseTemporary(mSceneUnderWater);
            mSceneUnderWater = null;
        }
    }

    void OnValidate()
    {
        if (mWaterSurfacePositions != null && mWaterSurfacePositions.Length > 0)
        {
            for (int i = 0; i < mWaterSurfacePositions.Length; ++i)
            {
                mWaterSurfacePositions[i].radiusSq = mWaterSurfacePositions[i].radius * mWaterSurfacePositions[i].radius;
            }
        }
    }

    void OnDrawGizmos()
    {
        if (mWaterSurfacePositions != null && mWaterSurfacePositions.Length > 0)
        {
            Gizmos.color = Color.cyan;
            for (int i = 0; i < mWaterSurfacePositions.Length; ++i)
            {
                Gizmos.DrawWireSphere(mWaterSurfacePositions[i].center, mWaterSurfacePositions[i].radius);
            }
        }
    }

    void Update()
    {
        if (mReflectionRT && mCamForReflection)
        {
            if (UpdateMirrorHeight())
            {
                Vector3 pos = mMainCam.transform.position;
                // Reflects the camera height about the water level: water at y 2 and camera at y 5
                // put the mirror camera at y -1.
                pos.y = 2f * mCurrentMirrorHeight - pos.y;
                mCamForReflection.transform.position = pos;
                mCamForReflection.transform.rotation = mMainCam.transform.rotation;
                // Pitch is negated and roll turned by 180 degrees on the local Euler angles for
                // the mirrored view.
                Vector3 a = mMainCam.transform.localEulerAngles;
                a.x = -a.x;
                a.z += 180f;
                mCamForReflection.transform.localEulerAngles = a;

                mWaterMat.SetTexture("_SkyTex", mReflectionRT);
                mCamForReflection.enabled = true;
            }
            else
            {
                // Outside every sphere the mirror camera stops rendering and the material loses
                // its sky texture.
                mCamForReflection.enabled = false;
                mWaterMat.SetTexture("_SkyTex", null);
            }
        }
    }

    /// <summary>
    /// Uses the first sphere in array order that holds the character and stores its center y as the
    /// water height, so overlaps go to the lower index. A sphere of radius 3 at the origin holds a
    /// character at (2, 1, 2), since 4 + 1 + 4 = 9 &lt;= 9.
    /// </summary>
    bool UpdateMirrorHeight()
    {
        if (mWaterSurfacePositions != null && mWaterSurfacePositions.Length > 0 && mCharacterTrans != null)
        {
            Vector3 playerPos = mCharacterTrans.position;
            for (int i = 0; i < mWaterSurfacePositions.Length; ++i)
            {
                if ((mWaterSurfacePositions[i].center - playerPos).sqrMagnitude <= mWaterSurfacePositions[i].radiusSq)
                {
                    mCurrentMirrorHeight = mWaterSurfacePositions[i].center.y;
                    return true;
                }
            }

            return false;
        }
        else
        {
            return false;
        }
    }

    void ReflectionOn()
    {
        mReflectionRT = RenderTexture.GetTemporary(mMainCam.pixelWidth >> 1, mMainCam.pixelHeight >> 1, 16, RenderTextureFormat.Default);

        if (mCamForReflection == null)
        {
            GameObject goCam = new GameObject("CamForReflection");
            // Placed under the main camera's parent, not the camera itself, and moved by Update
            // each frame.
            goCam.transform.SetParent(mMainCam.transform.parent);
            goCam.transform.position = mMainCam.transform.position;
            goCam.transform.rotation = mMainCam.transform.rotation;
            mCamForReflection = goCam.AddComponent<Camera>();
            mCamForReflection.CopyFrom(mMainCam);
            mCamForReflection.cullingMask = LayerMask.GetMask(_reflectionLayers);
            mCamForReflection.clearFlags = CameraClearFlags.SolidColor;
            mCamForReflection.backgroundColor = Color.black;
        }

        if (mWaterMat != null)
        {
            mWaterMat.SetTexture("_SkyTex", mReflectionRT);
        }

        mCamForReflection.targetTexture = mReflectionRT;
        mCamForReflection.enabled = true;
    }

    /// <summary>
    /// The camera object is destroyed, not disabled, so the next ReflectionOn builds a new one with
    /// the current layer list.
    /// </summary>
    void ReflectionOff()
    {
        if (mCamForReflection != null)
        {
            Destroy(mCamForReflection.gameObject);
        }

        if (mReflectionRT != null)
        {
            RenderTexture.ReleaseTemporary(mReflectionRT);
            mReflectionRT = null;
        }
    }

    public enum WaterQuality
    {
        Low,
        Medium,
        High
    }
}
