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

namespace FGLOBAL
{
	/// <summary>
	/// Object kinds asked from the native engine (CFEngine.GetObjects); the native program uses the
	/// same numbers.
	/// </summary>
	public enum EngineObjectType
	{
		EngineObjectType_Trace = 1,
		EngineObjectType_Circle = 2,
		EngineObjectType_Arc = 3,
		EngineObjectType_Pad = 4,
		EngineObjectType_Via = 5,
		EngineObjectType_Hole = 6,
		EngineObjectType_Text = 7,
		/// <summary>Component boxes: the footprints (CFEngineFootprintPCB), as EngineObjectType_Footprint.</summary>
		EngineObjectType_Box = 8,
		EngineObjectType_Footprint = 9,
		EngineObjectType_BoardLayerOutline = 10
	}

	/// <summary>Base of the kernel objects (FKERNEL), so engine-level code can hold them without FKERNEL.</summary>
	[Serializable]
	public abstract class CFKernelObjectBase
	{
	}
}
