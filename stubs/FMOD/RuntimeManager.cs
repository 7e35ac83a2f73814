// A stand-in for the FMOD runtime manager: no sound is played here, and its debug overlay tells
// so in one label.
namespace FMODUnity
{
    using UnityEngine;

    public class RuntimeManager : MonoBehaviour
    {
        public void ExecuteOnGUI()
        {
            GUILayout.Label("FMOD Studio: no sound device");
        }
    }
}
