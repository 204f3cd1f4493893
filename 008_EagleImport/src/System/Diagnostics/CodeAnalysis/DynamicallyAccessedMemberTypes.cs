using System;

namespace System.Diagnostics.CodeAnalysis
{
	/// <summary>The member kinds DynamicDependencyAttribute names; net48 does not have this type.</summary>
	[Flags]
	internal enum DynamicallyAccessedMemberTypes
	{
		All = -1,
		None = 0
	}
}
