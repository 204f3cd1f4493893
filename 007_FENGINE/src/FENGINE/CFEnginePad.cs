using FGLOBAL;
using FKERNEL;
using System;

namespace FENGINE;

/// <summary>
/// A pad of a footprint or of a via; its master is that footprint or via.
/// </summary>
[Serializable]
public class CFEnginePad : CFEngineObject
{
    internal CFKernel2DObject m_pad;
    internal IntPtr m_GetMasterHoleFunc;
    internal EnginePad_GetMasterHoleDelegate m_GetMasterHole;
    internal IntPtr m_GetDiameterFunc;
    internal EnginePad_GetDiameterDelegate m_GetDiameter;

    public CFEnginePad(IntPtr nthis, IntPtr stub, CFKernel2DObject pad) : base(nthis, stub)
    {
        m_pad = pad;
    }

    public void BindPadFunctions(IntPtr get_master_hole_func, EnginePad_GetMasterHoleDelegate get_master_hole, IntPtr get_diameter_func, EnginePad_GetDiameterDelegate get_diameter)
    {
        m_GetMasterHoleFunc = get_master_hole_func;
        m_GetMasterHole = get_master_hole;
        m_GetDiameterFunc = get_diameter_func;
        m_GetDiameter = get_diameter;
    }

    /// <summary>
    /// The hole drilled through this pad, or null for a surface-mount pad.
    /// </summary>
    public CFEngineObjectBase GetMasterHole => m_GetMasterHole(pnthis, m_GetMasterHoleFunc);

    public double GetDiameter => m_GetDiameter(pnthis, m_GetDiameterFunc);

    public override CFKernelObject GetKernelObject => m_pad;

    public override bool IsPad => true;
}
