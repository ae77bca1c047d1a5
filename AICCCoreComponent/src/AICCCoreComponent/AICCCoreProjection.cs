/*
 * Declares the managed shapes of two Windows Runtime interfaces of AICCCoreComponent, and a
 * dynamic-cast implementation for the profile manager interface. The GUID and WinRT type
 * attributes on each interface let the C#/WinRT projection tie it to its runtime interface ID. In
 * the ABI namespace, an interface with the same GUID serves casts of an IWinRTObject to the
 * profile manager interface. Each of its members resolves a GCHandle to the managed implementation
 * and forwards the call unchanged. Warning 169 is disabled for the whole file and restored after
 * the last type.
 */
#pragma warning disable 169 // is never used

#nullable enable

namespace AICCCoreComponent
{
    /// <summary>
    /// Every member returns an IAsyncOperation that callers await, except EDIDBaseBlock, which is a
    /// synchronous getter.
    /// </summary>
    [global::WinRT.WindowsRuntimeTypeAttribute("AICCCoreComponent")]
    [global::System.Runtime.InteropServices.GuidAttribute("5702F038-1791-5574-9A81-82FE282C4357")]
    internal interface IAICCCore
    {
        global::Windows.Foundation.IAsyncOperation<bool> IsDefaultSysProfile(int type, string szpProfileName);
        global::Windows.Foundation.IAsyncOperation<bool> SaveUserProfile(string szProfileName);
        global::Windows.Foundation.IAsyncOperation<bool> SaveCurrentApplyStatus(int iType, int iStatus);
        /// <summary>
        /// Unlike its neighbours, this operation completes with an int rather than a bool.
        /// </summary>
        global::Windows.Foundation.IAsyncOperation<int> WaitForUsrUpdate();
        global::Windows.Foundation.IAsyncOperation<bool> CreateUninstallerTask(string szAppPath, string szCMDLine);
        global::Windows.Foundation.IAsyncOperation<bool> CreateReApplyAgentTask(string szAppPath, string szCMDLine);
        global::Windows.Foundation.IAsyncOperation<bool> CreateUserAgentTask(string szAppPath, string szCMDLine);
        /// <summary>
        /// A plain property: the byte array is returned directly, not through an asynchronous
        /// operation.
        /// </summary>
        byte[] EDIDBaseBlock { get; }
        global::Windows.Foundation.IAsyncOperation<bool> DeleteTask(string szTaskName);
    }

    /// <summary>
    /// Shares its GUID with the ABI interface below, which supplies the implementation used when an
    /// object is cast to this interface at runtime.
    /// </summary>
    [global::WinRT.WindowsRuntimeTypeAttribute("AICCCoreComponent")]
    [global::System.Runtime.InteropServices.GuidAttribute("A3EBC2B1-085F-564F-9074-90609648DDE4")]
    internal interface IAICCProfileManager
    {
        global::Windows.Foundation.IAsyncOperation<bool> SetUserProfile(string szProfileName, int iType);
        global::Windows.Foundation.IAsyncOperation<bool> SetSystemProfile(string szProfileName, int iType);
        global::Windows.Foundation.IAsyncOperation<bool> DisAssociateProfile(string szProfileName, int iType);
        global::Windows.Foundation.IAsyncOperation<bool> SetAllProfilesAndDisAssocBase(string szProfileName, string szpBaseProfile, int iType);
        global::Windows.Foundation.IAsyncOperation<bool> VerifyDefaultAndSetProfile(string szProfileName, string szpBaseProfile, int iType);
        global::Windows.Foundation.IAsyncOperation<bool> UninstallAllProfiles();
        global::Windows.Foundation.IAsyncOperation<bool> SetAllProfilesAndAssocBase(string szProfileName, string szpBaseProfile, int iType);
        /// <summary>
        /// The two state queries complete with an int; the other members of this interface complete
        /// with a bool.
        /// </summary>
        global::Windows.Foundation.IAsyncOperation<int> GetSystemProfileState(string szProfileName, string szpBaseProfile, int iType);
        global::Windows.Foundation.IAsyncOperation<int> GetUserProfileState(string szProfileName, string szpBaseProfile, int iType);
        global::Windows.Foundation.IAsyncOperation<bool> AssociateUserProfile(string szProfileName, int iType);
        global::Windows.Foundation.IAsyncOperation<bool> AssociateSystemProfile(string szProfileName, int iType);
    }

    /// <summary>
    /// Tags the interface an AsInternal overload returns.
    /// </summary>
    internal struct InterfaceTag<I>
    {
    }
}

namespace ABI.AICCCoreComponent
{
    using global::System;
    using global::System.Runtime.InteropServices;

    /// <summary>
    /// Because of DynamicInterfaceCastableImplementation, the runtime uses this interface's method
    /// bodies when an IDynamicInterfaceCastable object is cast to the public interface it inherits.
    /// </summary>
    [global::System.Runtime.InteropServices.DynamicInterfaceCastableImplementationAttribute]
    [global::System.Runtime.InteropServices.GuidAttribute("A3EBC2B1-085F-564F-9074-90609648DDE4")]
    internal interface IAICCProfileManager : global::AICCCoreComponent.IAICCProfileManager
    {
        /// <summary>
        /// Public, static and native-sized, so one value is shared by all cast objects.
        /// </summary>
        public static nint AbiToProjectionVftablePtr;

        /// <summary>
        /// The component object behind the reference that the cast object holds.
        /// </summary>
        private static global::AICCCoreComponent.IAICCProfileManager Target(object thisObj) => (global::AICCCoreComponent.IAICCProfileManager)GCHandle.FromIntPtr(((global::WinRT.IWinRTObject)thisObj).NativeObject.ThisPtr).Target;
        /// <summary>
        /// Each member passes the cast object to Target and forwards its arguments as received, so
        /// the caller gets the implementation's own IAsyncOperation. If the handle's target does
        /// not implement the interface, the cast in Target throws InvalidCastException. If the
        /// target is null, the call throws NullReferenceException.
        /// </summary>
        global::Windows.Foundation.IAsyncOperation<bool> global::AICCCoreComponent.IAICCProfileManager.SetUserProfile(string szProfileName, int iType) => Target(this).SetUserProfile(szProfileName, iType);
        global::Windows.Foundation.IAsyncOperation<bool> global::AICCCoreComponent.IAICCProfileManager.SetSystemProfile(string szProfileName, int iType) => Target(this).SetSystemProfile(szProfileName, iType);
        global::Windows.Foundation.IAsyncOperation<bool> global::AICCCoreComponent.IAICCProfileManager.DisAssociateProfile(string szProfileName, int iType) => Target(this).DisAssociateProfile(szProfileName, iType);
        global::Windows.Foundation.IAsyncOperation<bool> global::AICCCoreComponent.IAICCProfileManager.SetAllProfilesAndDisAssocBase(string szProfileName, string szpBaseProfile, int iType) => Target(this).SetAllProfilesAndDisAssocBase(szProfileName, szpBaseProfile, iType);
        global::Windows.Foundation.IAsyncOperation<bool> global::AICCCoreComponent.IAICCProfileManager.VerifyDefaultAndSetProfile(string szProfileName, string szpBaseProfile, int iType) => Target(this).VerifyDefaultAndSetProfile(szProfileName, szpBaseProfile, iType);
        /// <summary>
        /// Takes no arguments, so the call is forwarded with nothing to pass through.
        /// </summary>
        global::Windows.Foundation.IAsyncOperation<bool> global::AICCCoreComponent.IAICCProfileManager.UninstallAllProfiles() => Target(this).UninstallAllProfiles();
        global::Windows.Foundation.IAsyncOperation<bool> global::AICCCoreComponent.IAICCProfileManager.SetAllProfilesAndAssocBase(string szProfileName, string szpBaseProfile, int iType) => Target(this).SetAllProfilesAndAssocBase(szProfileName, szpBaseProfile, iType);
        /// <summary>
        /// The base profile name and type are forwarded in the same order as in the public
        /// declaration.
        /// </summary>
        global::Windows.Foundation.IAsyncOperation<int> global::AICCCoreComponent.IAICCProfileManager.GetSystemProfileState(string szProfileName, string szpBaseProfile, int iType) => Target(this).GetSystemProfileState(szProfileName, szpBaseProfile, iType);
        global::Windows.Foundation.IAsyncOperation<int> global::AICCCoreComponent.IAICCProfileManager.GetUserProfileState(string szProfileName, string szpBaseProfile, int iType) => Target(this).GetUserProfileState(szProfileName, szpBaseProfile, iType);
        global::Windows.Foundation.IAsyncOperation<bool> global::AICCCoreComponent.IAICCProfileManager.AssociateUserProfile(string szProfileName, int iType) => Target(this).AssociateUserProfile(szProfileName, iType);
        /// <summary>
        /// Last forwarding member; any member added to the public interface needs a matching
        /// forwarder here.
        /// </summary>
        global::Windows.Foundation.IAsyncOperation<bool> global::AICCCoreComponent.IAICCProfileManager.AssociateSystemProfile(string szProfileName, int iType) => Target(this).AssociateSystemProfile(szProfileName, iType);
    }
}
#pragma warning restore 169
