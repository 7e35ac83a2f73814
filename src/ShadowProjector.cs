/*
 * Renders a view from an orthographic camera on the projector's object into a texture and hands
 * that texture to the projector's material as _ShadowTex. Init has to run before the other
 * methods, since it fills the camera, projector and transform fields they use; after that Update
 * keeps the object at the target's position plus an offset every frame.
 */
using UnityEngine;

[RequireComponent(typeof(Projector))]
public class ShadowProjector : MonoBehaviour {

    public Projector _projector;
    public Camera _lightCamera;
    public Transform _tLightCamera;
    public RenderTexture _shadowTex;
    public Transform _t;
    public Shader _shader;

    public Transform _tTarget;
    public Vector3 _vOffset;
    public bool _refresh = false;

    /// <summary>
    /// Makes a new texture of the given size, preferring R8, then RHalf, then Default. The camera
    /// draws with _shader as a replacement by RenderType tag, so only objects whose tag matches one
    /// of its subshaders show in the texture.
    /// </summary>
    public void Init(int width, int height, int antiAliasing = 1)
    {
        this._t = this.transform;
        this._projector = this.GetComponent<Projector>();
        this._lightCamera = this.gameObject.GetComponent<Camera>();

        if (null == this._lightCamera)
            this._lightCamera = this.gameObject.AddComponent<Camera>();

        this._lightCamera.orthographic = true;

        RenderTextureFormat rtFormat = RenderTextureFormat.Default;
        if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.R8))
        {
            rtFormat = RenderTextureFormat.R8;
        }
        else if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RHalf))
        {
            rtFormat = RenderTextureFormat.RHalf;
        }
        this._shadowTex = new RenderTexture(width, height, 0, rtFormat);
        this._shadowTex.name = "shadow texture for projection";
        this._shadowTex.filterMode = FilterMode.Bilinear;
        this._shadowTex.antiAliasing = antiAliasing;
        this._lightCamera.targetTexture = this._shadowTex;
        this._lightCamera.SetReplacementShader(this._shader, "RenderType");
        this._projector.material.SetTexture("_ShadowTex", this._shadowTex);
        this._tLightCamera = this._lightCamera.transform;
    }

    void Update()
    {
        // Only the position follows the target; the facing set by UpdateTarget's LookAt is kept.
        if (null != this._tTarget) {
            this._t.position = this._tTarget.position + this._vOffset;
        }
    }

    public void UpdateTarget(Transform target, Vector3 offset, Vector3 lookAtPos) {
        this._tTarget = target;
        this._vOffset = offset;
        this._t.position = this._tTarget.position + this._vOffset;
        this._t.LookAt(lookAtPos);
    }

    /// <summary>
    /// Camera and projector get the same value so the texture lines up with the area the projector
    /// covers.
    /// </summary>
    public void UpdateAspectRatio (float aspectRatio) {
        _lightCamera.aspect = aspectRatio;
        _projector.aspectRatio = aspectRatio;
    }

    public void UpdateOrthographicSize (float orthographicSize) {
        this._lightCamera.orthographicSize = orthographicSize;
        this._projector.orthographicSize = orthographicSize;
    }

    /// <summary>
    /// The texture was made with new, not taken from the pool, so it is destroyed here instead of
    /// released.
    /// </summary>
    void OnDestroy()
    {
        if (null != _shadowTex)
            Destroy(_shadowTex);
    }
}
