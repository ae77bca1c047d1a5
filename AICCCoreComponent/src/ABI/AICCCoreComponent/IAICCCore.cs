/*
 * Lets a managed object that reaches this code as a WinRT object be used through the AICCCore
 * component interface, because the runtime may supply this interface's methods when such an object
 * is cast to it. Each member finds the object behind the native reference and passes it the same
 * arguments. Each member returns that object's result unchanged, so the asynchronous operations
 * and the byte array come straight from it. The native pointer must hold a GC handle to an object
 * that implements the component interface. That object is looked up again on every call, and
 * nothing is cached here.
 */
namespace ABI.AICCCoreComponent {
    [global::System.Runtime.InteropServices.DynamicInterfaceCastableImplementation]
    [global::System.Runtime.InteropServices.Guid("5702F038-1791-5574-9A81-82FE282C4357")]
    internal interface IAICCCore : global::AICCCoreComponent.IAICCCore {
        public static nint AbiToProjectionVftablePtr;

        /// <summary>
        /// The component object behind the reference that the cast object holds.
        /// </summary>
        private static global::AICCCoreComponent.IAICCCore Target(object thisObj) => (global::AICCCoreComponent.IAICCCore)global::System.Runtime.InteropServices.GCHandle.FromIntPtr(((global::WinRT.IWinRTObject)thisObj).NativeObject.ThisPtr).Target;
        /// <summary>
        /// Target runs before each forward, so if the handle's object does not implement the
        /// interface, the call fails with an InvalidCastException before any method is reached.
        /// </summary>
        global::Windows.Foundation.IAsyncOperation<bool> global::AICCCoreComponent.IAICCCore.IsDefaultSysProfile(int type, string szpProfileName) => Target(this).IsDefaultSysProfile(type, szpProfileName);
        global::Windows.Foundation.IAsyncOperation<bool> global::AICCCoreComponent.IAICCCore.SaveUserProfile(string szProfileName) => Target(this).SaveUserProfile(szProfileName);
        global::Windows.Foundation.IAsyncOperation<bool> global::AICCCoreComponent.IAICCCore.SaveCurrentApplyStatus(int iType, int iStatus) => Target(this).SaveCurrentApplyStatus(iType, iStatus);
        global::Windows.Foundation.IAsyncOperation<int> global::AICCCoreComponent.IAICCCore.WaitForUsrUpdate() => Target(this).WaitForUsrUpdate();
        global::Windows.Foundation.IAsyncOperation<bool> global::AICCCoreComponent.IAICCCore.CreateUninstallerTask(string szAppPath, string szCMDLine) => Target(this).CreateUninstallerTask(szAppPath, szCMDLine);
        global::Windows.Foundation.IAsyncOperation<bool> global::AICCCoreComponent.IAICCCore.CreateReApplyAgentTask(string szAppPath, string szCMDLine) => Target(this).CreateReApplyAgentTask(szAppPath, szCMDLine);
        global::Windows.Foundation.IAsyncOperation<bool> global::AICCCoreComponent.IAICCCore.CreateUserAgentTask(string szAppPath, string szCMDLine) => Target(this).CreateUserAgentTask(szAppPath, szCMDLine);
        byte[] global::AICCCoreComponent.IAICCCore.EDIDBaseBlock => Target(this).EDIDBaseBlock;
        global::Windows.Foundation.IAsyncOperation<bool> global::AICCCoreComponent.IAICCCore.DeleteTask(string szTaskName) => Target(this).DeleteTask(szTaskName);
    }
}
