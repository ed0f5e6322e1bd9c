/*
 * Native C++ value type whose CopyFrom forwards target and source pointers to Module1.sa.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std
{
	[NativeCppClass]
	internal struct NativeSlotCopy
	{
		[SpecialName]
		public unsafe static void CopyFrom(NativeSlotCopy* target, NativeSlotCopy* source)
		{
			Module1.sa(target, source);
		}
	}
}
