/*
 * Native C++ value type whose CopyFrom forwards target and source pointers to Module1.ut.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std
{
	[NativeCppClass]
	internal struct NativeCopyHandle
	{
		[SpecialName]
		public unsafe static void CopyFrom(NativeCopyHandle* target, NativeCopyHandle* source)
		{
			Module1.ut(target, source);
		}
	}
}
