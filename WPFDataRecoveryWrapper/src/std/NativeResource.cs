/*
 * Opaque 28-byte native value. CopyFrom forwards to Module1.tr and Destroy forwards to Module1.ts.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace std
{
	[StructLayout(LayoutKind.Sequential, Size = 28)]
	[NativeCppClass]
	internal struct NativeResource
	{
		[SpecialName]
		public unsafe static void CopyFrom(NativeResource* target, NativeResource* source)
		{
			Module1.tr(target, source);
		}

		/// <summary>
		/// Takes only the target pointer and touches no managed state.
		/// </summary>
		[SpecialName]
		public unsafe static void Destroy(NativeResource* target)
		{
			Module1.ts(target);
		}
	}
}
