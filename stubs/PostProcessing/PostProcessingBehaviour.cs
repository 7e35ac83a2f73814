// A stand-in for the post-processing stack that the scripts extend: the camera's behaviour, which
// renders the image through one uber material prepared by the profile's effects.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;

        // Kept from frame to frame, so the keywords set on it persist.
        Material m_UberMaterial;
        RenderTexture m_MaskTex;
        readonly GlobalComponent m_Global = new GlobalComponent();

        public void SetMaskTex(RenderTexture mask)
        {
            m_MaskTex = mask;
        }

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            if (profile == null)
            {
                Graphics.Blit(source, destination);
                return;
            }

            if (m_UberMaterial == null)
                m_UberMaterial = new Material(Shader.Find("Hidden/Post FX/Uber Shader"));

            m_Global.model = profile.global;
            if (m_Global.active)
                m_Global.Prepare(m_UberMaterial);

            m_UberMaterial.SetTexture("_BloomMaskTex", m_MaskTex);
            Graphics.Blit(source, destination, m_UberMaterial);
        }
    }
}
