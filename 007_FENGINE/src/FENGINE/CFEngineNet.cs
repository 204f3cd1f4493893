using FGLOBAL;
using System;

using static FGLOBAL.TstExt;

namespace FENGINE;

[Serializable]
public class CFEngineNet : CFEngineObjectBase
{
    /// <summary>
    /// Count of current users of this net.
    /// </summary>
    internal int usage_counter;

}
