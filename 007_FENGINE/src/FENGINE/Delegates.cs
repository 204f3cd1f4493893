/*
 * Declares the callback signatures through which the engine wrapper classes reach the host:
 * whole-engine object and net queries, per-kind object queries, and routing, undo and rule-check
 * hooks. Every signature starts with an IntPtr handle, and most also take a second IntPtr.
 */
using System;
using FGLOBAL;

namespace FENGINE
{
    /// <summary>
    /// CFEngine.GetObjects calls this with its engine handle and the EngineObjectType value cast to
    /// int.
    /// </summary>
    public delegate CFEngineObject[] Engine_GetObjectsDelegate(IntPtr p0, int p1);
    public delegate CFEngineNet[] Engine_GetNetsDelegate(IntPtr p);
    public delegate void Engine_EndOpGeneralDelegate(IntPtr p);
    /// <summary>
    /// CFEngine.DeleteObject passes its engine handle as p and the caller's object handle as p_obj.
    /// </summary>
    public delegate void Engine_DeleteObjectDelegate(IntPtr p, IntPtr p_obj);

    public delegate void EngineFootprint_GetRefPointDelegate(IntPtr p, IntPtr p_obj, FPOINTD point);
    public delegate CFEngineObject[] EngineFootprint_GetObjectsDelegate(IntPtr p, IntPtr p_obj, bool only_comps);
    public delegate CFEngineObject[] EngineFootprint_GetPadsDelegate(IntPtr p, IntPtr p_obj);
    public delegate bool EngineFootprint_IsOnTopDelegate(IntPtr p, IntPtr p_obj);

    /// <summary>
    /// CFEngineHole passes its object handle and the function pointer given to BindHoleFunctions,
    /// so p_obj here carries a function pointer.
    /// </summary>
    public delegate double EngineHole_GetHoleDiameterDelegate(IntPtr p, IntPtr p_obj);

    /// <summary>
    /// CFEngineLayer passes the layer handle and one of its three stored function pointers, so this
    /// single delegate answers the silk, attribute and board queries.
    /// </summary>
    public delegate bool EngineLayer_IsTypeOfDelegate(IntPtr p, IntPtr p_obj);

    public delegate CFEngineObjectBase EnginePad_GetMasterHoleDelegate(IntPtr p, IntPtr p_obj);
    public delegate double EnginePad_GetDiameterDelegate(IntPtr p, IntPtr p_obj);

    public delegate FRECTD EngineObject_GetBoundRectDelegate(IntPtr p, IntPtr p_obj);
    public delegate CFEngineObjectBase[] EngineObject_GetIntersectingObjectsDelegate(IntPtr p, IntPtr p_obj);
    public delegate IntPtr EngineObject_GetIntersectionGroupPtrDelegate(IntPtr p_obj);
    public delegate CFEngineLayer EngineObject_GetLayerDelegate(IntPtr p, IntPtr p_obj);
    public delegate string EngineObject_GetNameDelegate(IntPtr p, IntPtr p_obj);
    public delegate CFEngineNet EngineObject_GetNetDelegate(IntPtr p, IntPtr p_obj);
    public delegate void EngineObject_SetNetDelegate(IntPtr p, IntPtr p_obj, CFEngineNet net);

    public delegate void EngineTrace_CancelDestoryConnPointOnDeleteDelegate(IntPtr p_obj);
    public delegate void EngineTrace_SetParamDelegate(IntPtr p_obj, double apertWidth, double x1, double y1, double x2, double y2, int setFlags);

    public delegate void AddToInvolvedTracesDelegate(IntPtr p0, IntPtr p1);
    public delegate void DeleteTraceDelegate(IntPtr p0, IntPtr p1);
    public delegate void DesignRuleCheckAddErrorDelegate(IntPtr p, IntPtr p_errlog, string header, int error, IntPtr p_obj1, IntPtr p_obj2);
    public delegate IntPtr GetUndoPosDelegate(IntPtr p);
    public delegate bool IsAddedByRouterDelegate(IntPtr p, IntPtr p_obj);
    public delegate bool IsGapOrIntersecViolationDelegate(IntPtr p, IntPtr p1, IntPtr p2);
    public delegate bool IsIllegalToSimplifyDelegate(IntPtr p, IntPtr cTrace);
    public delegate bool IsKeyPointOrPadConnectedDelegate(IntPtr p, IntPtr p_obj, bool padsOnly);
    public delegate bool IsLineCloseToBoardContourDelegate(IntPtr p, IntPtr p_obj, double maxDistance);
    public delegate void UndoChangesDelegate(IntPtr p, IntPtr p_undoPos);
}
