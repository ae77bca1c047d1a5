/*
 * Wraps one native WinRT instance of the AICCCore runtime class in a managed object and exposes
 * its asynchronous profile, status and task operations, plus the EDID base block. The native
 * reference sits in a single field. Every public member forwards to a default interface view built
 * from that reference the first time one is needed. Equality, hashing and interface queries all go
 * through the native pointer, so two wrappers over the same instance compare equal.
 */
namespace AICCCoreComponent
{
    [global::WinRT.WindowsRuntimeTypeAttribute("AICCCoreComponent")]
    [global::WinRT.ProjectedRuntimeClassAttribute("_default")]
    [global::WinRT.ObjectReferenceWrapperAttribute("_inner")]
    public sealed partial class AICCCore : global::System.Runtime.InteropServices.ICustomQueryInterface, global::WinRT.IWinRTObject, global::System.Runtime.InteropServices.IDynamicInterfaceCastable, global::System.IEquatable<AICCCore>
    {
        private global::WinRT.IObjectReference _inner;
        private readonly global::System.Lazy<IAICCCore> _defaultLazy;
        private readonly global::System.Collections.Generic.Dictionary<global::System.Type, object> _lazyInterfaces;
        private nint ThisPtr => _inner is not null ? _inner.ThisPtr : ((global::WinRT.IWinRTObject)this).NativeObject.ThisPtr;
        private IAICCCore _default => _defaultLazy.Value;

        /// <summary>
        /// Activation yields the native reference, and the chained private constructor stores it
        /// before this body runs. That order is what makes ThisPtr valid when the wrapper is
        /// registered against that pointer and the reference is then initialised.
        /// </summary>
        public AICCCore() : this(global::WinRT.ActivationFactory<global::AICCCoreComponent.AICCCore>.ActivateInstance<global::WinRT.Interop.IUnknownVftbl>())
        {
            global::WinRT.ComWrappersSupport.RegisterObjectForInterface(this, this.ThisPtr);
            global::WinRT.ComWrappersHelper.Init(_inner, false);
        }
        private AICCCore(global::WinRT.IObjectReference objRef)
        {
            _inner = objRef;
            // A Lazy built from a factory uses its default thread-safe mode, so CreateDefault runs
            // at most once per instance even when several threads make their first call together.
            _defaultLazy = new global::System.Lazy<IAICCCore>(CreateDefault);
            _lazyInterfaces = new global::System.Collections.Generic.Dictionary<global::System.Type, object>();
        }
        public static global::AICCCoreComponent.AICCCore FromAbi(nint thisPtr)
        {
            // A zero pointer maps to null instead of a wrapper; any other pointer is handed to the
            // inspectable marshaler.
            return (thisPtr == default) ? null : global::WinRT.MarshalInspectable<global::AICCCoreComponent.AICCCore>.FromAbi(thisPtr);
        }
        /// <summary>
        /// Null operands count as pointer zero, so two nulls are equal and a null never equals a
        /// live wrapper. Two distinct managed wrappers over the same native pointer are equal.
        /// </summary>
        public static bool operator ==(AICCCore x, AICCCore y) => (x?.ThisPtr ?? default) == (y?.ThisPtr ?? default);
        public static bool operator !=(AICCCore x, AICCCore y) => !(x == y);
        public bool Equals(AICCCore other) => this == other;
        public override bool Equals(object obj) => obj is AICCCore that && this == that;
        public override int GetHashCode() => this.ThisPtr.GetHashCode();
        bool global::WinRT.IWinRTObject.HasUnwrappableNativeObject => true;
        global::WinRT.IObjectReference global::WinRT.IWinRTObject.NativeObject => _inner;
        global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::WinRT.IObjectReference> global::WinRT.IWinRTObject.QueryInterfaceCache { get; } = new global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::WinRT.IObjectReference>();
        global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, object> global::WinRT.IWinRTObject.AdditionalTypeData { get; } = new global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, object>();

        private IAICCCore AsInternal(InterfaceTag<IAICCCore> _) => _default;
        public global::Windows.Foundation.IAsyncOperation<bool> IsDefaultSysProfile(int type, string szpProfileName) => _default.IsDefaultSysProfile(type, szpProfileName);
        public global::Windows.Foundation.IAsyncOperation<bool> SaveUserProfile(string szProfileName) => _default.SaveUserProfile(szProfileName);
        public global::Windows.Foundation.IAsyncOperation<bool> SaveCurrentApplyStatus(int iType, int iStatus) => _default.SaveCurrentApplyStatus(iType, iStatus);
        public global::Windows.Foundation.IAsyncOperation<int> WaitForUsrUpdate() => _default.WaitForUsrUpdate();
        public global::Windows.Foundation.IAsyncOperation<bool> CreateUninstallerTask(string szAppPath, string szCMDLine) => _default.CreateUninstallerTask(szAppPath, szCMDLine);
        public global::Windows.Foundation.IAsyncOperation<bool> CreateReApplyAgentTask(string szAppPath, string szCMDLine) => _default.CreateReApplyAgentTask(szAppPath, szCMDLine);
        public global::Windows.Foundation.IAsyncOperation<bool> CreateUserAgentTask(string szAppPath, string szCMDLine) => _default.CreateUserAgentTask(szAppPath, szCMDLine);
        public byte[] EDIDBaseBlock => _default.EDIDBaseBlock;
        public global::Windows.Foundation.IAsyncOperation<bool> DeleteTask(string szTaskName) => _default.DeleteTask(szTaskName);
        private bool IsOverridableInterface(global::System.Guid iid) =>
            false;
        global::System.Runtime.InteropServices.CustomQueryInterfaceResult global::System.Runtime.InteropServices.ICustomQueryInterface.GetInterface(ref global::System.Guid iid, out nint ppv)
        {
            ppv = default;
            // IInspectable is left to the default query path. IsOverridableInterface always
            // returns false, so that identifier is the only one excluded here.
            if (IsOverridableInterface(iid) || typeof(global::WinRT.IInspectable).GUID == iid)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
            }
            // Any other identifier is asked of the native object. A non-negative HRESULT means ppv
            // holds the interface; a failure leaves the query unhandled.
            if (((global::WinRT.IWinRTObject)this).NativeObject.TryAs(iid, out ppv) >= 0)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.Handled;
            }
            return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
        }

        private IAICCCore CreateDefault()
        {
            // The reference is cast through object, so the conversion to the interface is checked
            // at run time and not rejected at compile time.
            return (IAICCCore)(object)new global::WinRT.SingleInterfaceOptimizedObject(typeof(IAICCCore), _inner);
        }
    }
}
