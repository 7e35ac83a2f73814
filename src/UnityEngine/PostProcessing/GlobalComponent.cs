/*
 * Turns the global model's settings into shader keywords on the shared uber material, so the
 * shader uses the matching variant; the component reports itself active whatever the model holds.
 */
namespace UnityEngine.PostProcessing
{
    public sealed class GlobalComponent : PostProcessingComponentRenderTexture<GlobalModel>
    {
        public GlobalComponent() { }

        public override bool active
        {
            get { return true; }
        }

        public override void Prepare(Material uberMaterial)
        {
            // Set up our color space as keywords
            uberMaterial.DisableKeyword("SRC_COL_SPACE_LINEAR");
            // All four keywords are turned off before any are turned on, because the material
            // keeps its keywords between calls; otherwise an option switched off would leave its
            // keyword on.
            uberMaterial.DisableKeyword("SRC_COL_SPACE_SIMPLE_LINEAR");
            uberMaterial.DisableKeyword("NO_AUTO_EXPOSURE");
            uberMaterial.DisableKeyword("NO_SATURATE");

            // Any color space other than these two enables neither keyword.
            switch (model.settings.srcColorSpace)
            {
                case GlobalModel.SrcColorSpace.Linear:
                    uberMaterial.EnableKeyword("SRC_COL_SPACE_LINEAR");
                    break;
                case GlobalModel.SrcColorSpace.SimpleLinear:
                    uberMaterial.EnableKeyword("SRC_COL_SPACE_SIMPLE_LINEAR");
                    break;
            }

            if (model.settings.noAutoExposure)
                uberMaterial.EnableKeyword("NO_AUTO_EXPOSURE");

            if (model.settings.noSaturate)
                uberMaterial.EnableKeyword("NO_SATURATE");
        }
    }
}
