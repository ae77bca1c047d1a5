using System;
using System.Linq;
using System.Threading.Tasks;
using DalreNo.Common;

namespace AICCCoreComponent.Implementation
{
    /// <summary>
    /// The core component's profile manager: associates the panel's profiles for the user and
    /// the system and reports their state. Every call reports failure as false instead of
    /// throwing.
    /// </summary>
    internal sealed class AICCProfileManager : global::AICCCoreComponent.IAICCProfileManager
    {
        private static readonly bool[] Scopes = { true, false };

        public Windows.Foundation.IAsyncOperation<bool> SetUserProfile(string szProfileName, int iType)
        {
            return Run(() => DisplayProfiles.IsInstalled(szProfileName) && DisplayProfiles.Change(true, iType, profiles => DisplayProfiles.SetDefault(profiles, szProfileName)));
        }

        public Windows.Foundation.IAsyncOperation<bool> SetSystemProfile(string szProfileName, int iType)
        {
            return Run(() => DisplayProfiles.IsInstalled(szProfileName) && DisplayProfiles.Change(false, iType, profiles => DisplayProfiles.SetDefault(profiles, szProfileName)));
        }

        public Windows.Foundation.IAsyncOperation<bool> AssociateUserProfile(string szProfileName, int iType)
        {
            return Run(() => DisplayProfiles.IsInstalled(szProfileName) && DisplayProfiles.Change(true, iType, profiles => DisplayProfiles.Associate(profiles, szProfileName)));
        }

        public Windows.Foundation.IAsyncOperation<bool> AssociateSystemProfile(string szProfileName, int iType)
        {
            return Run(() => DisplayProfiles.IsInstalled(szProfileName) && DisplayProfiles.Change(false, iType, profiles => DisplayProfiles.Associate(profiles, szProfileName)));
        }

        /// <summary>
        /// Removes the profile from the user's and the system's associations.
        /// </summary>
        public Windows.Foundation.IAsyncOperation<bool> DisAssociateProfile(string szProfileName, int iType)
        {
            return Run(() => Scopes.All(bUser => DisplayProfiles.Change(bUser, iType, profiles => DisplayProfiles.Remove(profiles, szProfileName))));
        }

        /// <summary>
        /// In both scopes the adaptive profile becomes the default and the base profile stays
        /// associated.
        /// </summary>
        public Windows.Foundation.IAsyncOperation<bool> SetAllProfilesAndAssocBase(string szProfileName, string szpBaseProfile, int iType)
        {
            return Run(() => DisplayProfiles.IsInstalled(szProfileName) && Scopes.All(bUser => DisplayProfiles.Change(bUser, iType,
                profiles => DisplayProfiles.Associate(profiles, szpBaseProfile) && DisplayProfiles.SetDefault(profiles, szProfileName))));
        }

        /// <summary>
        /// In both scopes the adaptive profile becomes the default and the base profile is removed.
        /// </summary>
        public Windows.Foundation.IAsyncOperation<bool> SetAllProfilesAndDisAssocBase(string szProfileName, string szpBaseProfile, int iType)
        {
            return Run(() => DisplayProfiles.IsInstalled(szProfileName) && Scopes.All(bUser => DisplayProfiles.Change(bUser, iType,
                profiles => DisplayProfiles.Remove(profiles, szpBaseProfile) && DisplayProfiles.SetDefault(profiles, szProfileName))));
        }

        /// <summary>
        /// Makes the adaptive profile the default in each scope where it is not.
        /// </summary>
        public Windows.Foundation.IAsyncOperation<bool> VerifyDefaultAndSetProfile(string szProfileName, string szpBaseProfile, int iType)
        {
            return Run(() => DisplayProfiles.IsInstalled(szProfileName) && Scopes.All(bUser => DisplayProfiles.IsDefault(DisplayProfiles.GetAssociations(bUser, iType), szProfileName) ||
                DisplayProfiles.Change(bUser, iType, profiles => DisplayProfiles.SetDefault(profiles, szProfileName))));
        }

        public Windows.Foundation.IAsyncOperation<int> GetUserProfileState(string szProfileName, string szpBaseProfile, int iType)
        {
            return GetState(true, szProfileName, iType);
        }

        public Windows.Foundation.IAsyncOperation<int> GetSystemProfileState(string szProfileName, string szpBaseProfile, int iType)
        {
            return GetState(false, szProfileName, iType);
        }

        /// <summary>
        /// Removes every adaptive profile from the SDR and HDR associations of both scopes.
        /// </summary>
        public Windows.Foundation.IAsyncOperation<bool> UninstallAllProfiles()
        {
            return Run(() => Scopes.All(bUser => new[] { 1, 2 }.All(type => DisplayProfiles.Change(bUser, type,
                profiles => profiles.RemoveAll(profile => profile.StartsWith(Constants.AdaptiveICCProfilePrefix + "_", StringComparison.OrdinalIgnoreCase)) >= 0))));
        }

        private static Windows.Foundation.IAsyncOperation<int> GetState(bool bUser, string szProfileName, int iType)
        {
            return Task.Run(() =>
            {
                int returnValue = (int)ProfileStatus.InvalidRegStateValue;
                try
                {
                    returnValue = (int)DisplayProfiles.GetState(DisplayProfiles.GetAssociations(bUser, iType), szProfileName);
                }
                catch (Exception)
                {
                    returnValue = (int)ProfileStatus.InvalidRegStateValue;
                }
                return returnValue;
            }).AsAsyncOperation();
        }

        /// <summary>
        /// Runs a call of the component on a worker thread; an exception gives false.
        /// </summary>
        internal static Windows.Foundation.IAsyncOperation<bool> Run(Func<bool> operation)
        {
            return Task.Run(() =>
            {
                bool bStatus = false;
                try
                {
                    bStatus = operation();
                }
                catch (Exception)
                {
                    bStatus = false;
                }
                return bStatus;
            }).AsAsyncOperation();
        }
    }
}
