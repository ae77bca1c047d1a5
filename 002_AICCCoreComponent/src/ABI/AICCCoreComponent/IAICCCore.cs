namespace ABI.AICCCoreComponent {
    /// <summary>
    /// Lets AICCCore be cast to IAICCCore at run time.
    /// </summary>
    [global::System.Runtime.InteropServices.DynamicInterfaceCastableImplementation]
    [global::System.Runtime.InteropServices.Guid("5702F038-1791-5574-9A81-82FE282C4357")]
    internal interface IAICCCore : global::AICCCoreComponent.IAICCCore {
        public static nint AbiToProjectionVftablePtr;
    }
}
