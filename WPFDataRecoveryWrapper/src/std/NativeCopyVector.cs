/*
 * Native C++ value type whose CopyFrom hands target and source pointers to Module1.aag.
 */
using System.Runtime.CompilerServices;

namespace std
{
	[NativeCppClass]
	internal struct NativeCopyVector
	{
		[SpecialName]
		public unsafe static void CopyFrom(NativeCopyVector* target, NativeCopyVector* source)
		{
			Module1.aag(target, source);
		}
	}
}
