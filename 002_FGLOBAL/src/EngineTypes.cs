using System;

namespace FGLOBAL
{
	/// <summary>Flags of a trace parameter change, combined by CFEngineObjectBase.CombineSetParamFlags.</summary>
	[Flags]
	public enum SetParamFlagEnumB
	{
		conn_A_1d = 1,
		conn_B_1d = 2,
		state_virtual = 4
	}
}
