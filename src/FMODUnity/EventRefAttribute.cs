namespace FMODUnity
{
    using UnityEngine;

    /// <summary>
    /// Used to add an event picker field to custom script editors.
    /// </summary>
    public class EventRefAttribute : PropertyAttribute
    {
        /// <summary>
        /// Takes no arguments. Putting [EventRef] on a field is all it needs.
        /// </summary>
        public EventRefAttribute() {}
    }
}
