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

    /// <summary>
    /// is_type_of answers for the layer pnthis whether it is of the kind named by the function
    /// pointer it gets (is_silk_func, is_attr_func or is_board_func).
    /// </summary>
    public CFEngineLayer(IntPtr nthis, IntPtr is_silk_func, IntPtr is_attr_func, IntPtr is_board_func, EngineLayer_IsTypeOfDelegate is_type_of) : base(nthis)
    {
        pnthis = nthis;
        m_IsSilkFunc = is_silk_func;
        m_IsAttrFunc = is_attr_func;
        m_IsBoardFunc = is_board_func;
        m_IsTypeOf = is_type_of;
    }

    public bool IsSilk => m_IsTypeOf(pnthis, m_IsSilkFunc);

    public bool IsAttribute => m_IsTypeOf(pnthis, m_IsAttrFunc);

    public bool IsBoard => m_IsTypeOf(pnthis, m_IsBoardFunc);

}
