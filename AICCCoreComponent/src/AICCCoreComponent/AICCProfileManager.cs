/*
 * Wraps one native WinRT instance of the AICCProfileManager runtime class. It exposes asynchronous
 * operations that set, associate, disassociate, query and uninstall profiles by name and integer
 * type. A wrapper comes either from activating a new native instance or from FromAbi for an
 * existing pointer. All public calls go to a default interface view over the stored reference,
 * built the first time one is needed. Equality and hashing use the native pointer, and interface
 * queries other than IInspectable are answered by the native object.
 */
namespace AICCCoreComponent
{
    [global::WinRT.WindowsRuntimeTypeAttribute("AICCCoreComponent")]
    [global::WinRT.ProjectedRuntimeClassAttribute("_default")]
    [global::WinRT.ObjectReferenceWrapperAttribute("_inner")]
    public sealed partial class AICCProfileManager : global::System.Runtime.InteropServices.ICustomQueryInterface, global::WinRT.IWinRTObject, global::System.Runtime.InteropServices.IDynamicInterfaceCastable, global::System.IEquatable<AICCProfileManager>
    {
        /// <summary>
        /// This field is the only link to the native instance; ThisPtr, NativeObject and the
        /// default view all read it.
        /// </summary>
        private global::WinRT.IObjectReference _inner;
        private readonly global::System.Lazy<IAICCProfileManager> _defaultLazy;
        private readonly global::System.Collections.Generic.Dictionary<global::System.Type, object> _lazyInterfaces;
        private nint ThisPtr => _inner is not null ? _inner.ThisPtr : ((global::WinRT.IWinRTObject)this).NativeObject.ThisPtr;
        private IAICCProfileManager _default => _defaultLazy.Value;

        /// <summary>
        /// The chained constructor runs first and stores the activated reference, which is why
        /// ThisPtr can be read in this body. Registration and Init follow in that order.
        /// </summary>
        public AICCProfileManager() : this(global::WinRT.ActivationFactory<global::AICCCoreComponent.AICCProfileManager>.ActivateInstance<global::WinRT.Interop.IUnknownVftbl>())
        {
            global::WinRT.ComWrappersSupport.RegisterObjectForInterface(this, this.ThisPtr);
            global::WinRT.ComWrappersHelper.Init(_inner, false);
        }
        private AICCProfileManager(global::WinRT.IObjectReference objRef)
        {
            _inner = objRef;
            // Creating the Lazy does not run CreateDefault, so building a wrapper does no
            // interface work until the first forwarded call.
            _defaultLazy = new global::System.Lazy<IAICCProfileManager>(CreateDefault);
            _lazyInterfaces = new global::System.Collections.Generic.Dictionary<global::System.Type, object>();
        }
        public static global::AICCCoreComponent.AICCProfileManager FromAbi(nint thisPtr)
        {
            // For example, FromAbi(0) returns null, while a non-zero pointer returns whatever
            // wrapper the inspectable marshaler produces for it.
            return (thisPtr == default) ? null : global::WinRT.MarshalInspectable<global::AICCCoreComponent.AICCProfileManager>.FromAbi(thisPtr);
        }
        /// <summary>
        /// With x over pointer P and y null, the test compares P with zero and yields false; with
        /// both null it compares zero with zero and yields true.
        /// </summary>
        public static bool operator ==(AICCProfileManager x, AICCProfileManager y) => (x?.ThisPtr ?? default) == (y?.ThisPtr ?? default);
        public static bool operator !=(AICCProfileManager x, AICCProfileManager y) => !(x == y);
        public bool Equals(AICCProfileManager other) => this == other;
        public override bool Equals(object obj) => obj is AICCProfileManager that && this == that;
        public override int GetHashCode() => this.ThisPtr.GetHashCode();
        bool global::WinRT.IWinRTObject.HasUnwrappableNativeObject => true;
        global::WinRT.IObjectReference global::WinRT.IWinRTObject.NativeObject => _inner;
        /// <summary>
        /// Both caches belong to this wrapper alone, are created along with it and are concurrent
        /// dictionaries, so several threads may use them at once.
        /// </summary>
        global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::WinRT.IObjectReference> global::WinRT.IWinRTObject.QueryInterfaceCache { get; } = new global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::WinRT.IObjectReference>();
        global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, object> global::WinRT.IWinRTObject.AdditionalTypeData { get; } = new global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, object>();

        private IAICCProfileManager AsInternal(InterfaceTag<IAICCProfileManager> _) => _default;
        /// <summary>
        /// Each profile method passes its arguments through unchanged and returns the native
        /// asynchronous operation without awaiting it.
        /// </summary>
        public global::Windows.Foundation.IAsyncOperation<bool> SetUserProfile(string szProfileName, int iType) => _default.SetUserProfile(szProfileName, iType);
        public global::Windows.Foundation.IAsyncOperation<bool> SetSystemProfile(string szProfileName, int iType) => _default.SetSystemProfile(szProfileName, iType);
        public global::Windows.Foundation.IAsyncOperation<bool> DisAssociateProfile(string szProfileName, int iType) => _default.DisAssociateProfile(szProfileName, iType);
        public global::Windows.Foundation.IAsyncOperation<bool> SetAllProfilesAndDisAssocBase(string szProfileName, string szpBaseProfile, int iType) => _default.SetAllProfilesAndDisAssocBase(szProfileName, szpBaseProfile, iType);
        public global::Windows.Foundation.IAsyncOperation<bool> VerifyDefaultAndSetProfile(string szProfileName, string szpBaseProfile, int iType) => _default.VerifyDefaultAndSetProfile(szProfileName, szpBaseProfile, iType);
        public global::Windows.Foundation.IAsyncOperation<bool> UninstallAllProfiles() => _default.UninstallAllProfiles();
        public global::Windows.Foundation.IAsyncOperation<bool> SetAllProfilesAndAssocBase(string szProfileName, string szpBaseProfile, int iType) => _default.SetAllProfilesAndAssocBase(szProfileName, szpBaseProfile, iType);
        public global::Windows.Foundation.IAsyncOperation<int> GetSystemProfileState(string szProfileName, string szpBaseProfile, int iType) => _default.GetSystemProfileState(szProfileName, szpBaseProfile, iType);
        public global::Windows.Foundation.IAsyncOperation<int> GetUserProfileState(string szProfileName, string szpBaseProfile, int iType) => _default.GetUserProfileState(szProfileName, szpBaseProfile, iType);
        public global::Windows.Foundation.IAsyncOperation<bool> AssociateUserProfile(string szProfileName, int iType) => _default.AssociateUserProfile(szProfileName, iType);
        public global::Windows.Foundation.IAsyncOperation<bool> AssociateSystemProfile(string szProfileName, int iType) => _default.AssociateSystemProfile(szProfileName, iType);
        private bool IsOverridableInterface(global::System.Guid iid) =>
            false;
        global::System.Runtime.InteropServices.CustomQueryInterfaceResult global::System.Runtime.InteropServices.ICustomQueryInterface.GetInterface(ref global::System.Guid iid, out nint ppv)
        {
            // ppv must be assigned on every path, so it starts at zero and stays zero on the
            // IInspectable path.
            ppv = default;
            if (IsOverridableInterface(iid) || typeof(global::WinRT.IInspectable).GUID == iid)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
            }
            if (((global::WinRT.IWinRTObject)this).NativeObject.TryAs(iid, out ppv) >= 0)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.Handled;
            }
            return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
        }

        private IAICCProfileManager CreateDefault()
        {
            // A single-interface object over the same reference serves as the default view.
            return (IAICCProfileManager)(object)new global::WinRT.SingleInterfaceOptimizedObject(typeof(IAICCProfileManager), _inner);
        }
    }
}
