/// <summary>
/// Mirrors a 56-byte native string list; ReleaseStringList reinterprets its pointer as a
/// CStringList and passes it to Module1.ncf.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 56)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct CStringListPlus
{
    private long storage;
    [System.Runtime.CompilerServices.SpecialName]
    public static unsafe void ReleaseStringList(CStringListPlus* list)
    {
        Module1.ncf((CStringList*)(nint)list);
    }
}
