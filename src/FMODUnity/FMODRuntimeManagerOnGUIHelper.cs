using UnityEngine;

namespace FMODUnity
{
    public class FMODRuntimeManagerOnGUIHelper : MonoBehaviour
    {
        // Note: because GUI Code is not run when the game is not rendering we need this extra dummy object to force it to run
        // It adds 1 extra frame time worth of lag to the profile window but in most cases is necessary to run getting profiling information

        public RuntimeManager TargetRuntimeManager;

        void OnGUI()
        {
            // Unity's bool check also skips a manager that was assigned and later destroyed, not
            // only an unassigned one.
            if (TargetRuntimeManager)
            {
                TargetRuntimeManager.ExecuteOnGUI();
            }
        }
    }
}
