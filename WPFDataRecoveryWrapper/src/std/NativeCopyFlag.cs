/*
 * Native C++ value type whose CopyFrom forwards target and source pointers to Module1.afc.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std
{
	[NativeCppClass]
	internal struct NativeCopyFlag
	{
		[SpecialName]
		public unsafe static void CopyFrom(NativeCopyFlag* target, NativeCopyFlag* source)
		{
			Module1.afc(target, source);
		}
	}
}
