/*
 * Shrinks the camera image, runs the blur material over it blurIteration times by swapping two
 * pooled render textures, then writes the result to the screen.
 */
using UnityEngine;

public class GaussianBlur : MonoBehaviour
{
    public Material blurMat;
    public RTQuality blurRTQuality;
    public int blurIteration = 2;
    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Each RTQuality step halves both sides: Half on 1920x1080 shifts by 1 to 960x540.
        int rtW = source.width >> (int)blurRTQuality;
        int rtH = source.height >> (int)blurRTQuality;

        RenderTexture texRead = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
        RenderTexture texWrite = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);

        Graphics.Blit(source, texRead);

        // After each pass the swap leaves the newest result in texRead; with zero iterations the
        // shrunk copy is shown unblurred.
        for (int i = 0; i < blurIteration; i++)
        {
            Graphics.Blit(texRead, texWrite, blurMat);

            RenderTexture tmp = texRead;
            texRead = texWrite;
            texWrite = tmp;
        }

        Graphics.Blit(texRead, destination);

        RenderTexture.ReleaseTemporary(texRead);
        RenderTexture.ReleaseTemporary(texWrite);
    }
    public enum RTQuality
    {
        Full = 0,
        Half,
        Quater,
        Eighth
    }
}
