using FKERNEL;
using System;

namespace FENGINE;

/// <summary>
/// A via; its pads (one a layer) have it as their master.
/// </summary>
[Serializable]
public class CFEngineVia : CFEngineObject
{
    internal CFKernel2DObject m_via;

    public CFEngineVia(IntPtr nthis, IntPtr stub, CFKernel2DObject via) : base(nthis, stub)
    {
        m_via = via;
    }

    public override CFKernelObject GetKernelObject => m_via;

    public override bool IsVia => true;
}
