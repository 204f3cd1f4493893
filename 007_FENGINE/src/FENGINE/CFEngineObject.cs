/*
 * Wraps a native engine object so managed code can query it through delegates bound after
 * construction. Each query passes the object's native handle, plus a function pointer stored next
 * to its delegate, to a bound delegate. F# options are null when empty, so each accessor throws if
 * its binding is missing. SetType, BindCommonFunctions, BindCommonStubFunctions and CalcBoundRect
 * must run before the accessors that read what they store. CFEngineTrace adds its own native
 * bindings and a kernel line, and CFDesignVerificator only holds a distance measurer.
 */
using System;
using FGLOBAL;
using FKERNEL;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace FENGINE
{
  /// <summary>
  /// This object can not exist without external kernel object - for example CFEngineVia can not exist without CFKernelVia as there is no applying calls in engine objects
  /// So - external kernel object needs to be created separately and afterwards engine object also can be created
  /// </summary>
  [Serializable]
  public abstract class CFEngineObject: CFEngineObjectBase
  {
    /// <summary>
    /// Native handle passed as the first argument to every delegate bound in BindCommonFunctions.
    /// </summary>
    internal IntPtr          pnthis           = IntPtr.Zero;
    /// <summary>
    /// Handle passed only to the intersection group delegate, never to the common ones.
    /// </summary>
    internal IntPtr          nstub            = IntPtr.Zero;
    /// <summary>
    /// Empty (null) until SetType runs; when set, it points at native memory holding one int that
    /// obj_type reads.
    /// </summary>
    internal FSharpOption <IntPtr> m_ntype           = null;
    internal CFEngineObject  m_master         = null;
    internal FSharpOption <EngineObject_GetIntersectionGroupPtrDelegate> m_GetIntersectionGroupPtr = null;

    internal IntPtr          m_GetBoundRectFunc = IntPtr.Zero;
    internal FSharpOption <EngineObject_GetBoundRectDelegate>       m_GetBoundRect     = null;

    internal IntPtr          m_GetNameFunc = IntPtr.Zero;
    internal FSharpOption <EngineObject_GetNameDelegate>            m_GetName     = null;

    internal IntPtr          m_GetIntersectingObjectsFunc = IntPtr.Zero;
    internal FSharpOption <EngineObject_GetIntersectingObjectsDelegate>         m_GetIntersectingObjects     = null;

    internal IntPtr                m_GetNetFunc = IntPtr.Zero;
    internal FSharpOption <EngineObject_GetNetDelegate>            m_GetNet     = null;

    internal IntPtr                m_GetLayerFunc = IntPtr.Zero;
    internal FSharpOption <EngineObject_GetLayerDelegate>          m_GetLayer     = null;

    internal IntPtr                m_SetNetFunc = IntPtr.Zero;
    internal FSharpOption <EngineObject_SetNetDelegate>            m_SetNet     = null;

    /// <summary>
    /// Snapshot written only by CalcBoundRect; it is not refreshed when the object changes, so
    /// GetTempBoundRect can be stale.
    /// </summary>
    internal FSharpOption <FRECTD>   m_TempBoundRect = null;
    /// <summary>
    /// Stored and returned as given; it stays null until the setter runs.
    /// </summary>
    internal FSharpList <int>        m_Cells         = null;

    /// <summary>
    /// nthis is the native object (the handle the engine callbacks receive), stub the handle given
    /// to the intersection group callback.
    /// </summary>
    protected CFEngineObject(IntPtr nthis, IntPtr stub) : base(nthis)
    {
      // The same handle also goes to the base constructor, so base and derived code see one native
      // object.
      pnthis = nthis;
      nstub = stub;
    }

    // External kernel object is needed to create engine object properly because engine and kernel objects related to each other
    public abstract CFKernelObject GetKernelObject { get; }



    public void SetType(IntPtr ntype)
    {
      // Stores the pointer itself, so obj_type reads the type value at call time rather than when
      // SetType ran.
      m_ntype = FSharpOption<IntPtr>.Some(ntype);
    }

    public int obj_type
    {
      get
      {
        FSharpOption<IntPtr> res = m_ntype;
        if (res != null)
        {
          IntPtr ptype = res.Value;
          int[] type = new int[] { 0 };
          // Copies a single 32-bit int from the native address, so obj_type follows any later
          // change in that memory.
          System.Runtime.InteropServices.Marshal.Copy(ptype, type, 0, 1);
          return type[0];
        }
        throw new Exception("Object type pointer not set");
      }
    }
    public CFEngineObject master
    {
      get
      {
        return m_master;
      }
      set
      {
        m_master = value;
      }
    }

    public void BindCommonStubFunctions(EngineObject_GetIntersectionGroupPtrDelegate get_intersection_group_ptr)
    {
      m_GetIntersectionGroupPtr = FSharpOption<EngineObject_GetIntersectionGroupPtrDelegate>.Some(get_intersection_group_ptr);
    }

    public IntPtr GetIntersectionGroupPtr()
    {
      var res = m_GetIntersectionGroupPtr;
      // An empty F# option is null, so this catches a missing BindCommonStubFunctions call.
      if (res == null)
        throw new Exception("m_GetIntersectionGroupPtr not assigned");

      EngineObject_GetIntersectionGroupPtrDelegate del = res.Value;
      return del(nstub);
    }


    /// <summary>
    /// Each function pointer is stored beside its delegate, and the accessors later call
    /// delegate(pnthis, pointer); calling this again replaces all six bindings together.
    /// </summary>
    public void BindCommonFunctions(IntPtr get_bound_rect_func, EngineObject_GetBoundRectDelegate get_bound_rect, IntPtr get_name_func, EngineObject_GetNameDelegate get_name, IntPtr get_intersecting_objs_func, EngineObject_GetIntersectingObjectsDelegate get_intersecting_objs, IntPtr get_net_func, EngineObject_GetNetDelegate get_net, IntPtr set_net_func, EngineObject_SetNetDelegate set_net, IntPtr get_layer_func, EngineObject_GetLayerDelegate get_layer)
    {
      m_GetBoundRectFunc = get_bound_rect_func;
      m_GetBoundRect = FSharpOption<EngineObject_GetBoundRectDelegate>.Some(get_bound_rect);
 
      m_GetNameFunc = get_name_func;
      m_GetName = FSharpOption<EngineObject_GetNameDelegate>.Some(get_name);

      m_GetIntersectingObjectsFunc = get_intersecting_objs_func;
      m_GetIntersectingObjects = FSharpOption<EngineObject_GetIntersectingObjectsDelegate>.Some(get_intersecting_objs);

      m_GetNetFunc = get_net_func;
      m_GetNet = FSharpOption<EngineObject_GetNetDelegate>.Some(get_net);
      m_SetNetFunc = set_net_func;
      m_SetNet = FSharpOption<EngineObject_SetNetDelegate>.Some(set_net);

      m_GetLayerFunc = get_layer_func;
      m_GetLayer = FSharpOption<EngineObject_GetLayerDelegate>.Some(get_layer);
    }

    public FRECTD GetBoundRect
    {
      get
      {
        var res = m_GetBoundRect;
        if (res == null)
          throw new Exception("m_GetBoundRect not assigned"); // This should never happen, every child object needs to have this property set

        EngineObject_GetBoundRectDelegate del = res.Value;
        // Calls into native code on every read; use CalcBoundRect and GetTempBoundRect to reuse
        // one result.
        return del(pnthis, m_GetBoundRectFunc);
      }
    }

    public void CalcBoundRect()
    {
      // Calls the native bound rect once and caches it, for repeated reads that must see the same
      // rectangle.
      m_TempBoundRect = FSharpOption<FRECTD>.Some(GetBoundRect);
    }

    public string GetName
    {
      get
      {
        var res = m_GetName;
        if (res == null)
          throw new Exception("m_GetName not assigned"); // This should never happen, every child object needs to have this property set
        EngineObject_GetNameDelegate del = res.Value;
        return del(pnthis, m_GetNameFunc);
      }
    }

    public string GetNameUpperClear
    {
      get
      {
        // Uppercases with the current culture and then trims, so " r12 " becomes "R12".
        return GetName.ToUpper().Trim();
      }
    }

    public FRECTD GetTempBoundRect
    {
      get
      {
        var res = m_TempBoundRect;
        if (res == null)
          throw new Exception("Temp bound rect was not assigned");
        return res.Value;
      }
    }

    public CFEngineObjectBase[] GetIntersectingObjects
    {
      get
      {
        var res = m_GetIntersectingObjects;
        if (res == null)
          throw new Exception("m_GetIntersectingObject was not assigned");

        EngineObject_GetIntersectingObjectsDelegate del = res.Value;
        return del(pnthis, m_GetIntersectingObjectsFunc);
      }
    }

    public FSharpOption <CFEngineNet> GetNet
    {
       get
       {
        var res = m_GetNet;
        if (res == null)
          throw new Exception("m_GetNet was not assigned");

        EngineObject_GetNetDelegate del = res.Value;
        CFEngineNet net = del(pnthis,m_GetNetFunc);
        // A null from the delegate becomes an empty option (null) rather than Some(null).
        if (net == null)
          return null;
        return FSharpOption <CFEngineNet>.Some(net);
       }
    }
    public void SetNet(CFEngineNet net)
    {
       var res = m_SetNet;
        if (res == null)
          throw new Exception("m_SetNet was not assigned");

        EngineObject_SetNetDelegate del = res.Value;
          // Passes net straight through; this code does no null check on it.
          del(pnthis,m_SetNetFunc,net);
    }

    public FSharpOption <CFEngineLayer> GetLayer
    {
       get
       {
        var res = m_GetLayer;
        if (res == null)
          throw new Exception("m_GetLayer was not assigned");

        EngineObject_GetLayerDelegate del = res.Value;
        var layer = del(pnthis,m_GetLayerFunc);
        // As in GetNet, a null layer maps to an empty option.
        if (layer != null)
          return FSharpOption <CFEngineLayer>.Some(layer);
        return null;
       }
    }


    /// <summary>
    /// Picks a clearance distance from the object's size, then folds FarPointFilter over the
    /// outline rectangle's points, starting from true.
    /// </summary>
    public bool IsSmallObjectFarOutOfBoard(IntPtr rectOutlinePtr)
    {
      FRECTD bounding = GetBoundRect;
      FRECTD outline_bounding = new FRECTD(rectOutlinePtr);
      double max_object_outline_size = FGLOBAL.inch.to_native(0.1);
      double max_object_outline_size_huge = FGLOBAL.inch.to_native(0.5);
      double space;
      // Bands on the object's largest dimension: under 0.1 inch, under 0.5 inch, or larger.
      if (bounding.maxdim < max_object_outline_size)
      {
        double min_space = FGLOBAL.inch.to_native(10.0);
        double otl_based_space = outline_bounding.maxdim * 2.0;
        // Takes the larger of twice the outline size and 10 inches; for example, an 8 inch outline
        // gives 16 inches, and a 3 inch outline gives 10.
        space = !(otl_based_space < min_space) ? otl_based_space : min_space;
      }
      else if (bounding.maxdim < max_object_outline_size_huge)
      {
        space = FGLOBAL.inch.to_native(20.0);
      }
      else
      {
        space = FGLOBAL.inch.to_native(50.0);
      }
      FSharpList <Tuple <double,double>> points = outline_bounding.points;
      // The result starts as true, and FarPointFilter, built from the object's rectangle and the
      // chosen space, decides each step over the outline points.
      return ListModule.Fold<Tuple<double,double>, bool>(new Footprints.DistanceFilters.FarPointFilter(bounding, space), true, points);
    }


    public FSharpList<int> Cells
    {
      get
      {
        return m_Cells;
      }
      set
      {
        m_Cells = value;
      }
    }

    /// <summary>
    /// Fixed true here; the type test flags below are all false, so a subclass overrides the one
    /// that matches it, as CFEngineTrace does with IsTrace.
    /// </summary>
    public override bool KernelObjectExists
    {
      get
      {
        return true;
      }
    }

    public override bool IsCircle
    {
      get
      {
        return false;
      }
    }

    public override bool IsArc
    {
      get
      {
        return false;
      }
    }

    public override bool IsPad
    {
      get
      {
        return false;
      }
    }

    public override bool IsHole
    {
      get
      {
        return false;
      }
    }

    public override bool IsSelfAttribute
    {
      get
      {
        return false;
      }
    }

    public override bool IsVia
    {
      get
      {
        return false;
      }
    }

    public override bool IsTrace
    {
      get
      {
        return false;
      }
    }

    public override bool IsText
    {
      get
      {
        return false;
      }
    }

    public override bool IsFootprint
    {
      get
      {
        return false;
      }
    }

    public override bool IsFootprintOld
    {
      get
      {
        return false;
      }
    }

    public override bool IsFootprintPCB
    {
      get
      {
        return false;
      }
    }

    public override bool IsGroup
    {
      get
      {
        return false;
      }
    }
  }

    [CompilationMapping(SourceConstructFlags.ObjectType)]
    [Serializable]
    public class CFDesignVerificator
    {
      /// <summary>
      /// Set once by the constructor and only read through KernelDistanceMeasurer.
      /// </summary>
      internal CFKernelDistanceMeasurer kernelMeasurer;

      public CFDesignVerificator(CFKernelDistanceMeasurer kernel_measurer)
      {
        kernelMeasurer = kernel_measurer;
      }

      public CFKernelDistanceMeasurer KernelDistanceMeasurer
      {
        get
        {
          return kernelMeasurer;
        }
      }
    }
  

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class CFEngineTrace : CFEngineObject
    {
      /// <summary>
      /// Set by BindTraceFunctions; SetParam calls it with pnstub, not with the base class handles.
      /// </summary>
      internal EngineTrace_SetParamDelegate set_param;
      /// <summary>
      /// Trace-specific native handle, separate from the base nthis and stub handles.
      /// </summary>
      internal IntPtr pnstub;
      internal EngineTrace_CancelDestoryConnPointOnDeleteDelegate CancelDestoryConnPointOnDelete;
      internal IntPtr nullptr;
      /// <summary>
      /// Always Some after the constructor, so the line getter's throw only fires if something
      /// later clears it.
      /// </summary>
      internal FSharpOption <CFKernel1DLine> m_line;

      public CFEngineTrace(IntPtr nthis, IntPtr stub, CFKernel1DLine line) : base(nthis, stub)
      {
        m_line = FSharpOption<CFKernel1DLine>.Some(line);
      }

      /// <summary>
      /// pnstub is the native trace handle that set_param and cancel_destroy receive.
      /// </summary>
      public void BindTraceFunctions(IntPtr pnstub, EngineTrace_SetParamDelegate set_param, EngineTrace_CancelDestoryConnPointOnDeleteDelegate cancel_destroy_conn_point_on_delete)
      {
        this.pnstub = pnstub;
        this.set_param = set_param;
        CancelDestoryConnPointOnDelete = cancel_destroy_conn_point_on_delete;
      }

      public CFKernel1DLine line
      {
        get
        {
          var res = m_line;
          if (res == null)
            throw new Exception("m_line not assigned");
          return res.Value;
        }
      }

      public override CFKernelObject GetKernelObject => line;

      public override bool IsTrace => true;

      /// <summary>
      /// Moves the trace ends to p1 and p2 (keeping its width); the flags say which end stays
      /// connected and whether the change is virtual.
      /// </summary>
      public void SetParam(Tuple<double, double> p1, Tuple<double, double> p2, FSharpList<SetParamFlagEnumB> flags)
      {
        // Keeps the current width by reading line.width, splits each point into x and y, and
        // merges the flag list into one value with CombineSetParamFlags.
        set_param(pnstub, line.width, p1.Item1, p1.Item2, p2.Item1, p2.Item2, CombineSetParamFlags(flags));
      }

      /// <summary>
      /// Follows co_trace from the shared point to its far end, and returns the hole of the pad
      /// there only when co_trace lies within that pad's radius.
      /// </summary>
      public IntPtr GetHoleToChangeLayerWith(CFEngineTrace co_trace, CFConnectPoint common_point)
      {
        // The far end of co_trace, found from the point it shares with this trace.
        CFConnectPoint coConnectPointOther = co_trace.line.GetOtherPoint(common_point);
        FGLOBAL.CFEngineObjectBase connected_pad = coConnectPointOther.GetConnectedPad();
        CFEnginePad pad;
        FGLOBAL.CFEngineObjectBase hole;
        // F# generic equality against null, so this branch runs only when the far end is connected
        // to a pad.
        if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<object>(connected_pad, null))
        {
          // Assumes the connected object is a CFEnginePad; any other type makes this cast throw.
          pad = (CFEnginePad)connected_pad;
          hole = pad.GetMasterHole;
          if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<object>(hole, null))
          {
            double half_pad_diameter = pad.GetDiameter / 2.0;
            // With a 40 unit pad diameter, the limit is 20, so a 15 unit co_trace returns the hole
            // and a 25 unit co_trace does not.
            if (co_trace.line.length <= half_pad_diameter)
              return hole.nthis;
            // Every fallback returns the nullptr field, whether the pad has no hole, the trace is
            // too long or no pad is connected.
            return nullptr;
          }
          return nullptr;
        }
        return nullptr;
      }
    }
}
