/*
 * Engine object that carries a kernel 1D circle, reports itself as a circle and hands that circle
 * out as its kernel object.
 */
using FGLOBAL;
using FKERNEL;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;

namespace FENGINE;

[Serializable]
public class CFEngineCircle : CFEngineObject
{
    internal FSharpOption<CFKernel1DCircle> m_circle;
    internal int SegmentCount;

    public CFEngineCircle(IntPtr nthis, IntPtr stub, CFKernel1DCircle circle) : base(nthis, stub)
    {
        m_circle = FSharpOption<CFKernel1DCircle>.Some(circle);
    }

    public CFKernel1DCircle circle
    {
        get
        {
            // The constructor always stores Some, so this throw fires only if m_circle is later
            // set to None, which is null.
            var res = m_circle;
            if (res == null)
                throw new Exception("m_circle not assigned");
            return res.Value;
        }
    }

    public override CFKernelObject GetKernelObject => circle;

    public override bool IsCircle => true;

}
