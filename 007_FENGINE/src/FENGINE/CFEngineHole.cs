using FGLOBAL;
using FKERNEL;
using Microsoft.FSharp.Core;
using System;
using static FGLOBAL.TstExt;

namespace FENGINE;

[Serializable]
public class CFEngineHole : CFEngineObject
{
    /// <summary>
    /// Raw function pointer kept beside the managed delegate that wraps it.
    /// </summary>
    internal IntPtr m_GetHoleDiamFunc;
    internal EngineHole_GetHoleDiameterDelegate m_GetHoleDiam;
    /// <summary>
    /// None when the object carries no kernel hole shape.
    /// </summary>
    internal FSharpOption<CFKernel2DObject> m_Hole;
    internal int HoleFlags;

}
