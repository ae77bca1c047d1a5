/*
 * Declares layout structs: one wrapping a vtable pointer, and one delegate vtable with Invoke
 * after IUnknown's slots.
 */
namespace WinRT
{
    internal struct VftblPtr
    {
        public global::System.IntPtr Vftbl;
    }
}

namespace WinRT.Interop
{
    internal unsafe struct IDelegateVftbl
    {
        public global::WinRT.Interop.IUnknownVftbl IUnknownVftbl;
        public global::System.IntPtr Invoke;
    }
}
