using FGLOBAL;
using FKERNEL;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using static FGLOBAL.TstExt;

namespace FENGINE;

[Serializable]
public class CFEngineCircle : CFEngineObject
{
    /// <summary>
    /// None when the object carries no kernel circle.
    /// </summary>
    internal FSharpOption<CFKernel1DCircle> m_circle;
    internal int SegmentCount;

}
