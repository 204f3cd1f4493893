using FGLOBAL;
using System;

namespace FENGINE;

[Serializable]
public class CFEngineLayer : CFEngineObjectBase
{
    /// <summary>
    /// Native pointer to this layer, passed back as p_obj in layer callbacks.
    /// </summary>
    internal IntPtr pnthis;
    internal IntPtr m_IsSilkFunc;
    internal EngineLayer_IsTypeOfDelegate m_IsTypeOf;
    internal IntPtr m_IsAttrFunc;
    internal IntPtr m_IsBoardFunc;

}
