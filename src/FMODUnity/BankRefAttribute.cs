namespace FMODUnity
{
    using UnityEngine;

    /// <summary>
    /// Used to add a bank picker field to custom script editors.
    /// </summary>
    public class BankRefAttribute : PropertyAttribute
    {
        /// <summary>
        /// Takes no arguments. Putting [BankRef] on a field is all it needs.
        /// </summary>
        public BankRefAttribute() {}
    }
}
