/*
 * Defines an internal attribute that records a DynamicallyAccessedMemberTypes value and a Type,
 * both set by its constructor and read back through get-only properties.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace System.Diagnostics.CodeAnalysis
{
	internal class DynamicDependencyAttribute : System.Attribute
	{
		[DebuggerNonUserCode]
		public DynamicDependencyAttribute(DynamicallyAccessedMemberTypes MemberType, System.Type Type)
		{
			// Both fields are assigned only here, so an instance never changes after construction;
			// a null Type is stored as given.
			memberType = MemberType;
			type = Type;
		}

		[DebuggerNonUserCode]
        public System.Type Type
        {
            [DebuggerNonUserCode]
            get
            {
                return type;
            }
        }
		[DebuggerNonUserCode]
        public DynamicallyAccessedMemberTypes MemberType
        {
            [DebuggerNonUserCode]
            get
            {
                return memberType;
            }
        }
		/// <summary>
		/// Backing fields for the two properties; only the constructor writes them.
		/// </summary>
		private DynamicallyAccessedMemberTypes memberType;
        private System.Type type;
	}
}
