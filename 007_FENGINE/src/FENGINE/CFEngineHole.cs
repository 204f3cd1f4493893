/*
 * Engine hole that holds a kernel 2D object as its kernel object and asks a bound callback for its
 * diameter. BindHoleFunctions must run before GetHoleDiam is read.
 */
using FGLOBAL;
using FKERNEL;
using Microsoft.FSharp.Core;
using System;

namespace FENGINE;

[Serializable]
public class CFEngineHole : CFEngineObject
{
    internal IntPtr m_GetHoleDiamFunc;
    /// <summary>
    /// Stays null until BindHoleFunctions runs, so reading GetHoleDiam before that invokes a null
    /// delegate and throws NullReferenceException.
    /// </summary>
    internal EngineHole_GetHoleDiameterDelegate m_GetHoleDiam;
    internal FSharpOption<CFKernel2DObject> m_Hole;
    internal int HoleFlags;

    public CFEngineHole(IntPtr nthis, IntPtr stub, CFKernel2DObject hole) : base(nthis, stub)
    {
        m_Hole = FSharpOption<CFKernel2DObject>.Some(hole);
    }

    public void BindHoleFunctions(IntPtr get_hole_diam_func, EngineHole_GetHoleDiameterDelegate get_hole_diam)
    {
        m_GetHoleDiamFunc = get_hole_diam_func;
        m_GetHoleDiam = get_hole_diam;
    }

    /// <summary>
    /// Sends the inherited object handle and the stored function pointer, so each read calls out
    /// again and nothing is cached.
    /// </summary>
    public double GetHoleDiam => m_GetHoleDiam(pnthis, m_GetHoleDiamFunc);

    public override CFKernelObject GetKernelObject
    {
        get
        {
            var res = m_Hole;
            if (res == null)
                throw new Exception("m_Hole not assigned");
            return res.Value;
        }
    }

    public override bool IsHole => true;

}
