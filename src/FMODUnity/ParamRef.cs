namespace FMODUnity
{
    using System;
    using UnityEngine;

    /// <summary>
    /// A serializable representation of a FMOD::Studio::ParameterInstance.
    /// </summary>
    [Serializable]
    public class ParamRef
    {
        /// <summary>
        /// The parameter name.
        /// </summary>
        /// <remarks>
        /// This value is only used within the editor and does not affect the runtime player.
        /// </remarks>
        public string Name;

        /// <summary>
        /// The constant value of this parameter.
        /// </summary>
        /// <remarks>
        /// This value is set to 0 until the bank is fully loaded and we can query the parameter default.
        /// </remarks>
        public float Value;

        /// <summary>
        /// The unique ID of this parameter.
        /// </summary>
        public FMOD.Studio.PARAMETER_ID ID;
    }
}
