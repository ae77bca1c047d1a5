using System.Linq;


namespace DalreNo
{
    /// <summary>
    /// Specifies the type of operation being performed by the profile manager
    /// </summary>
    public enum OperationType
    {
        /// <summary>
        /// Install the profile to the OS
        /// </summary>
        Install,


        /// <summary>
        /// RE apply the profile to the OS.
        /// </summary>
        ReApply,


        /// <summary>
        /// Set the profile into the OS as user profile
        /// </summary>
        SetUsrProfile, 


        /// <summary>
        /// Set the profile into the OS as system profile
        /// </summary>
        SetSysProfile,


        /// <summary>
        /// Set or associate the profile into the OS as system profile
        /// </summary>
        SetOrAssociateSysProfile,


        /// <summary>
        /// (Re)Associate the profile to the displays which already exist in the system
        /// </summary>
        AssociateSysProfile,


        /// <summary>
        /// Set 2 profiles into the OS as user profile and system profile
        /// </summary>
        SetAllProfiles,


        /// <summary>
        /// Reset system profile
        /// </summary>
        ResetSysProfile,


        /// <summary>
        /// Disassociate profile
        /// </summary>
        DisAssociateProfiles,


        /// <summary>
        /// Remove profile from the OS
        /// </summary>
        RemoveProfile,


        /// <summary>
        /// Remove all profiles from the OS
        /// </summary>
        UninstallAllProfiles,


        /// <summary>
        /// set user agent, it should not be used here as this is a tool specific operation.
        /// </summary>
        UserAgent,


        /// <summary>
        /// Undefined operation
        /// </summary>
        UnDefined
    }

}
