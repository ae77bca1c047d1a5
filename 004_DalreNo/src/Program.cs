using DalreNo.Common;

namespace DalreNo
{
    /// <summary>
    /// Which profile is the default; Undefined (0) means no choice was made.
    /// </summary>
    public enum DefaultProfilePreference
    {
        Undefined = 0,
        AICCPProfile = 1,
        BaseProfile = 2,
    }
}
