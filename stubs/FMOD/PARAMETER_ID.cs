// A stand-in for the FMOD Studio API's parameter id: only its type is used.
namespace FMOD.Studio
{
    public struct PARAMETER_ID
    {
    }
}
