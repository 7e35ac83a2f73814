// A stand-in for the post-processing stack that the scripts extend: the base of an effect that
// prepares the uber material from its model.
namespace UnityEngine.PostProcessing
{
    public abstract class PostProcessingComponentRenderTexture<T> where T : PostProcessingModel
    {
        public T model { get; set; }

        public abstract bool active { get; }

        public virtual void Prepare(Material material)
        {
        }
    }
}
