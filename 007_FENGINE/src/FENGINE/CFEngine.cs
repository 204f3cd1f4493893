using FGLOBAL;
using Microsoft.FSharp.Core;
using System;
using static FGLOBAL.TstExt;

namespace FENGINE;

[Serializable]
public class CFEngine
{
    /// <summary>
    /// Native handle given as the engine pointer to the callbacks below.
    /// </summary>
    internal IntPtr EngineHandle;
    internal IntPtr ObjectContext;
    /// <summary>
    /// Delegate fields hold the callbacks so they are not collected while native code uses them.
    /// </summary>
    internal Engine_GetObjectsDelegate GetObjectsCallback;
    internal Engine_GetNetsDelegate GetNetsCallback;
    internal Engine_EndOpGeneralDelegate EndOpGeneralCallback;
    internal Engine_DeleteObjectDelegate DeleteObjectCallback;
    /// <summary>
    /// None when no design verificator is attached.
    /// </summary>
    internal FSharpOption<CFDesignVerificator> m_DesignVerificator;

}
