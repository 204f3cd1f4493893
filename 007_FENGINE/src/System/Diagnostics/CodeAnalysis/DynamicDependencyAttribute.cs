using System;

namespace System.Diagnostics.CodeAnalysis;

/// <summary>
/// Indicates that the specified method needs to be kept even
/// though it may see unused.
/// </summary>
internal class DynamicDependencyAttribute : Attribute
{
    private DynamicallyAccessedMemberTypes m_memberType;
    private Type m_type;
    /// <summary>
    /// Records which members of the given type are reached dynamically so tools treat them as used;
    /// the flags may be combined.
    /// </summary>
    public DynamicDependencyAttribute(DynamicallyAccessedMemberTypes MemberType, Type Type )
    {
        m_memberType = MemberType;
        m_type = Type;
    }

    public Type Type { get { return m_type; } }
    public DynamicallyAccessedMemberTypes MemberType { get { return m_memberType; } }
}
