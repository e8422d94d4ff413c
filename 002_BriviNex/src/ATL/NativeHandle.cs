/*
 * Declares an eight-byte value type holding one long; its static release method passes a pointer
 * to the handle to Module1.ncn.
 */
namespace ATL
{
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    [System.Runtime.CompilerServices.NativeCppClass]
    internal struct NativeHandle
    {
        private long storage;
        [System.Runtime.CompilerServices.SpecialName]
        public static unsafe void ReleaseNativeState(NativeHandle* handle)
        {
            Module1.ncn(handle);
        }
    }
}
