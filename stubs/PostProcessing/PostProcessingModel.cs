// A stand-in for the post-processing stack that the scripts extend: the base of a model of
// settings.
namespace UnityEngine.PostProcessing
{
    public abstract class PostProcessingModel
    {
        public abstract void Reset();
    }
}
