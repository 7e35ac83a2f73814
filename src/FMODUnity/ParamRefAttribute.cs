namespace FMODUnity
{
    using UnityEngine;

    /// <summary>
    /// Used to add an parameter picker field to custom script editors.
    /// </summary>
    public class ParamRefAttribute : PropertyAttribute
    {
        /// <summary>
        /// Takes no arguments. Putting [ParamRef] on a field is all it needs.
        /// </summary>
        public ParamRefAttribute() {}
    }
}
