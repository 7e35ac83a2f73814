// A stand-in for the post-processing stack that the scripts extend: the profile asset that holds
// the models.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject
    {
        public GlobalModel global = new GlobalModel();
    }
}
