/*
 * Native C++ value type whose CopyFrom forwards target and source pointers to Module1.xl.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std
{
	[NativeCppClass]
	internal struct NativeCopyRecord
	{
		[SpecialName]
		public unsafe static void CopyFrom(NativeCopyRecord* target, NativeCopyRecord* source)
		{
			Module1.xl(target, source);
		}
	}
}
