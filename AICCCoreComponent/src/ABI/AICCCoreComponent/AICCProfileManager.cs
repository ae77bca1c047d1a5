/*
 * Converts managed AICCProfileManager objects to native WinRT pointers and back, for single values
 * and for arrays, by delegating to the CsWinRT MarshalInspectable and MarshalInterfaceHelper
 * helpers. A marshaler (IObjectReference) made by CreateMarshaler is read with GetAbi and released
 * with DisposeMarshaler, while a raw pointer from FromManaged is released with DisposeAbi. A null
 * object maps to a null reference or a zero pointer.
 */
namespace ABI.AICCCoreComponent
{
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public struct AICCProfileManager
    {
        /// <summary>
        /// The object is exposed under the interface whose IID is computed from
        /// IAICCProfileManager's helper type, so native code receives that interface pointer.
        /// </summary>
        public static global::WinRT.IObjectReference CreateMarshaler(global::AICCCoreComponent.AICCProfileManager obj) => obj is not null ? global::WinRT.MarshalInspectable<global::AICCCoreComponent.AICCProfileManager>.CreateMarshaler(obj, true).As<global::WinRT.Interop.IUnknownVftbl>(global::WinRT.GuidGenerator.GetIID(typeof(global::AICCCoreComponent.IAICCProfileManager).GetHelperType())) : null;
        public static nint GetAbi(global::WinRT.IObjectReference value) => value is not null ? global::WinRT.MarshalInterfaceHelper<object>.GetAbi(value) : (nint)0;
        public static global::AICCCoreComponent.AICCProfileManager FromAbi(nint thisPtr) => global::AICCCoreComponent.AICCProfileManager.FromAbi(thisPtr);
        /// <summary>
        /// Takes a reference from a fresh marshaler, so the caller owns the returned pointer and
        /// must release it with DisposeAbi.
        /// </summary>
        public static nint FromManaged(global::AICCCoreComponent.AICCProfileManager obj) => obj is not null ? CreateMarshaler(obj).GetRef() : (nint)0;
        /// <summary>
        /// Each element goes through CreateMarshaler, so array elements get the same interface as
        /// single values.
        /// </summary>
        public static global::WinRT.MarshalInterfaceHelper<global::AICCCoreComponent.AICCProfileManager>.MarshalerArray CreateMarshalerArray(global::AICCCoreComponent.AICCProfileManager[] array) => global::WinRT.MarshalInterfaceHelper<global::AICCCoreComponent.AICCProfileManager>.CreateMarshalerArray(array, (o) => CreateMarshaler(o));
        public static (int length, nint data) GetAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::AICCCoreComponent.AICCProfileManager>.GetAbiArray(box);
        public static global::AICCCoreComponent.AICCProfileManager[] FromAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::AICCCoreComponent.AICCProfileManager>.FromAbiArray(box, FromAbi);
        public static (int length, nint data) FromManagedArray(global::AICCCoreComponent.AICCProfileManager[] array) => global::WinRT.MarshalInterfaceHelper<global::AICCCoreComponent.AICCProfileManager>.FromManagedArray(array, (o) => FromManaged(o));
        /// <summary>
        /// Each Dispose method pairs with one creation path above.
        /// </summary>
        public static void DisposeMarshaler(global::WinRT.IObjectReference value) => global::WinRT.MarshalInspectable<object>.DisposeMarshaler(value);
        public static void DisposeMarshalerArray(global::WinRT.MarshalInterfaceHelper<global::AICCCoreComponent.AICCProfileManager>.MarshalerArray array) => global::WinRT.MarshalInterfaceHelper<global::AICCCoreComponent.AICCProfileManager>.DisposeMarshalerArray(array);
        public static void DisposeAbi(nint abi) => global::WinRT.MarshalInspectable<object>.DisposeAbi(abi);
        public static void DisposeAbiArray(object box) => global::WinRT.MarshalInspectable<object>.DisposeAbiArray(box);
    }
}
