using FGLOBAL;
using FKERNEL;
using System;

namespace FENGINE;

[Serializable]
public class CFEngineGroup : CFEngineObject
{
    /// <summary>
    /// Per-group bit flags.
    /// </summary>
    internal int GroupFlags;

    /// <summary>
    /// The group's own kernel object (its reference point).
    /// </summary>
    internal CFKernelObject m_kernel;

    public CFEngineGroup(IntPtr nthis, IntPtr stub, CFKernelObject kernel) : base(nthis, stub)
    {
        m_kernel = kernel;
    }

    public override CFKernelObject GetKernelObject => m_kernel;

    public override bool IsGroup => true;

}
