/*
 * Declares opaque value types that only reserve a block of memory. Each one's size comes from the
 * Size in its StructLayout, and its one private long field is never read or written here. They
 * expose no members to work with, so any use of their contents has to go through pointers to that
 * memory.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 116)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock116
{
	/// <summary>
	/// This field sets only the alignment, that of a long. The struct's minimum size is set by the
	/// Size attribute, which for every struct here is larger than the 8 bytes of the field.
	/// </summary>
	private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 119)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock119
{
	private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 122)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock122
{
	private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 123)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock123
{
	private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 27)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock27
{
	private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 129)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock129
{
	private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 135)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock135
{
	private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 139)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock139
{
	private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 29)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock29
{
	private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 150)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock150
{
	private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 30)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock30
{
	private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 31)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock31
{
	private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 173)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock173
{
	private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock32
{
	private long storage;
}
