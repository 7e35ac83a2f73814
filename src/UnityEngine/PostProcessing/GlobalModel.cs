/*
 * Holds a serializable set of global post-processing options: a source color space choice, two
 * "no" switches and a row of boolean flags. The options live by value in one serialized field
 * behind a property, and Reset writes the defaults back, which pick SimpleLinear, turn on
 * noAutoExposure and noSaturate, and leave every other flag off.
 */
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public class GlobalModel : PostProcessingModel
    {
        [SerializeField]
        Settings m_Settings = Settings.defaultSettings;

        public Settings settings
        {
            get { return m_Settings; }
            // Settings is a struct, so the getter hands out a copy; editing a field of that copy
            // leaves the model unchanged until the copy is assigned back here.
            set { m_Settings = value; }
        }

        public override void Reset()
        {
            settings = Settings.defaultSettings;
        }

        public enum SrcColorSpace
        {
            Linear,
            SimpleLinear,
            Gamma
        }

        [Serializable]
        public struct Settings
        {
            public SrcColorSpace srcColorSpace;

            public bool noAutoExposure;
            public bool noSaturate;

            public bool fog;
            public bool antialiasing;
            public bool ambientOcclusion;
            public bool screenSpaceReflection;
            public bool depthOfField;
            public bool motionBlur;
            public bool eyeAdaptation;
            public bool bloom;
            public bool colorGrading;
            public bool userLut;
            public bool chromaticAberration;
            public bool grain;
            public bool vignette;
            public bool dithering;

            public static Settings defaultSettings
            {
                get
                {
                    // A new value is built on each read, so callers never share one instance.
                    return new Settings
                    {
                        srcColorSpace = SrcColorSpace.SimpleLinear,

                        noAutoExposure = true,
                        noSaturate = true,

                        fog = false,
                        antialiasing = false,
                        ambientOcclusion = false,
                        screenSpaceReflection = false,
                        depthOfField = false,
                        motionBlur = false,
                        eyeAdaptation = false,
                        bloom = false,
                        colorGrading = false,
                        userLut = false,
                        chromaticAberration = false,
                        grain = false,
                        vignette = false,
                        dithering = false
                    };
                }
            }
        }
    }
}
