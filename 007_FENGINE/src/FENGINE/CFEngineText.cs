/*
 * Wraps a kernel 2D object as a text item of the engine, handing it out as its kernel object.
 */
using FKERNEL;
using System;

namespace FENGINE;

[Serializable]
public class CFEngineText : CFEngineObject
{
    internal CFKernel2DObject m_text;

    public CFEngineText(IntPtr nthis, IntPtr stub, CFKernel2DObject text) : base(nthis, stub)
    {
        m_text = text;
    }

    public override CFKernelObject GetKernelObject => m_text;

    public override bool IsText => true;
}
