/*
 * Footprint as an engine group that adds only a flags field and inherits its kernel object and
 * group behaviour.
 */
using FGLOBAL;
using System;

namespace FENGINE;

[Serializable]
public class CFEngineFootprint : CFEngineGroup
{
    internal int FootprintFlags;

    public CFEngineFootprint(IntPtr nthis, IntPtr stub, FKERNEL.CFKernelObject kernel) : base(nthis, stub, kernel)
    {
    }

}
