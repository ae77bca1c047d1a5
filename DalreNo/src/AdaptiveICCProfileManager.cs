/*
 * Declares the action, colour-match and profile-update result enums, and the factory interface
 * that builds an AbstractAdaptiveICCProfile for a given ICCProfileType.
 */
using AICCCoreComponent;
using DalreNo.AICC_Install.Helper;
using DalreNo.Common;
using Microsoft.Win32;

namespace DalreNo
{
    internal enum ActionType
    {
        UnKnown = 0,
        ErrorUserRegNotFound,
        UsrSet,
        UsrReSet
    }

    public enum ColorStatus
    {
        None = 0,
        Matching,
        NotMatching
    }

    /// <summary>
    /// Define the ICC profile status
    /// </summary>
    public enum ICCProfileUpdateStatus
    {
        /// <summary>
        /// Success is 0 and each later member counts up by one, up to InstanceAlreadyRunning at 7.
        /// </summary>
        Success = 0,
        Fail,
        ICC_FileNotFound,
        InvalidCommandLine,
        IncorrectColorValues,
        PanelIDChanged,
        PanelReplaced,
        InstanceAlreadyRunning
    }

    internal interface IAdaptiveICCProfileFactory
    {
        AbstractAdaptiveICCProfile Create(ICCProfileType profileType);
    }
}
