/*
 * Engine net with a usage counter that callers raise one step at a time, read, and reset to zero.
 */
using FGLOBAL;
using System;


namespace FENGINE;

[Serializable]
public class CFEngineNet : CFEngineObjectBase
{
    internal int usage_counter;

    public CFEngineNet(IntPtr nthis) : base(nthis)
    {
    }

    public void Inc_usage_counter()
    {
        usage_counter = usage_counter + 1;
    }

    public int Get_usage_counter => usage_counter;

    public void Clear_usage_counter()
    {
        usage_counter = 0;
    }

}
