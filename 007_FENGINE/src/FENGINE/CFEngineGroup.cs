using FGLOBAL;
using System;

namespace FENGINE;

[Serializable]
public class CFEngineGroup : CFEngineObject
{
    /// <summary>
    /// Per-group bit flags.
    /// </summary>
    internal int GroupFlags;

}
