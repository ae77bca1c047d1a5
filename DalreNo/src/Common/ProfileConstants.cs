using System;
using System.Linq;


namespace DalreNo.Common
{
    /// <summary>
    /// Indicates the current status of the profile
    /// </summary>
    public enum ProfileStatus
    {
        /// <summary>
        /// Nothing done
        /// </summary>
        None,


        /// <summary>
        /// Profile is set to the OS
        /// </summary>
        ProfileSet,


        /// <summary>
        /// Profile was reset from the OS
        /// </summary>
        ProfileReset,


        /// <summary>
        /// Profile has been reset i.e. disassociated
        /// </summary>
        ProfileDisassociated,


        /// <summary>
        /// No valid state was read
        /// </summary>
        InvalidRegStateValue

    };




    /// <summary>
    /// Indicates the type of display profile whether SDR or HDR
    /// </summary>
    public enum ICCProfileType
    {
        /// <summary>
        /// Undefined profile type
        /// </summary>
        UnDefined,

        /// <summary>
        /// Represents the Standard Dynamic Range type color profile (ICC profile)
        /// </summary>
        SDR,


        /// <summary>
        /// Represents the High Dynamic Range type color profile (ICC profile)
        /// </summary>
        HDR
    }


    /// <summary>
    /// Indicates that the type of win color profile i.e. user or system profile
    /// </summary>
    public enum WinProfileType
    {
        /// <summary>
        /// Unknown win profile
        /// </summary>
        UnDefined,

        /// <summary>
        /// Per user profile
        /// </summary>
        User,

        /// <summary>
        /// Machine profile common to al users
        /// </summary>
        System
    }


    /// <summary>
    /// Indicates which profiles are to be saved
    /// </summary>
    public enum SaveProfileType
    {
        /// <summary>
        /// No save type selected
        /// </summary>
        None, 

        /// <summary>
        /// Save both user and system profiles
        /// </summary>
        SaveAllProfiles,

        /// <summary>
        /// Save user profile only
        /// </summary>
        SaveUserProfile,

        /// <summary>
        /// Save system profile only
        /// </summary>
        SaveSystemProfile
    }



}
