/*
 * Wraps native geometry for connect points, kernel objects and one-dimensional lines, reading
 * coordinates and widths straight from unmanaged memory through stored pointers. Each getter
 * copies the current doubles out with Marshal.Copy, so values follow whatever the native side
 * holds at the time of the read. Navigation between objects is not stored here but delegated:
 * callers must construct an object and then bind its callbacks, which are later invoked with the
 * object's stub handle. The four delegate types at the end define those callback shapes.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace FKERNEL
{
    [Serializable]
    public class CFConnectPoint
    {
        /// <summary>
        /// Native address of the point itself, exposed read-only through nthis.
        /// </summary>
        internal System.IntPtr m_this;
        /// <summary>
        /// Points at two consecutive doubles, x then y, read by position.
        /// </summary>
        internal System.IntPtr m_position;
        /// <summary>
        /// Handle passed to both bound callbacks; never dereferenced here.
        /// </summary>
        internal System.IntPtr mstub;
        public System.IntPtr nthis {
            get { return m_this; }
        }
        /// <summary>
        /// this_ptr is the native point, position points to its two coordinates (x, y) and stub is
        /// the handle the callbacks receive.
        /// </summary>
        public CFConnectPoint(System.IntPtr this_ptr, System.IntPtr position, System.IntPtr stub)
        {
            m_this = this_ptr;
            m_position = position;
            mstub = stub;
        }
        /// <summary>
        /// Must run before GetConnected1DLines or GetConnectedPad, since those invoke the stored
        /// delegates directly with no check for an unset one.
        /// </summary>
        public void BindFunctions(ConnectPoint_GetConnectedPadDelegate get_connected_pad, ConnectPoint_GetConnected1DLinesDelegate get_connected_1d_lines)
        {
            m_GetConnectedPad = get_connected_pad;
            m_GetConnected1DLines = get_connected_1d_lines;
        }
        internal ConnectPoint_GetConnectedPadDelegate m_GetConnectedPad;
        internal ConnectPoint_GetConnected1DLinesDelegate m_GetConnected1DLines;
        public FGLOBAL.CFKernelObjectBase[] GetConnected1DLines()
        {
            return m_GetConnected1DLines(mstub);
        }
        public FGLOBAL.CFEngineObjectBase GetConnectedPad()
        {
            return m_GetConnectedPad(mstub);
        }
        public Tuple<double, double> position
        {
            get
            {
                double[] xy = new double[2] { 0, 0 };
                // Copies two doubles from native memory on every access, so the tuple is a
                // snapshot, not a live view.
                System.Runtime.InteropServices.Marshal.Copy(m_position, xy, 0, 2);
                return new Tuple<double, double>(xy[0], xy[1]);
            }
        }
    }
    /// <summary>
    /// Base for native kernel objects; the two navigation callbacks are held as F# options so an
    /// unbound state can be detected.
    /// </summary>
    [Serializable]
    public class CFKernelObject : FGLOBAL.CFKernelObjectBase
    {
        /// <summary>
        /// stub is the native kernel object handle given to the callbacks; position and endd point
        /// to two doubles (x, y) each in native memory (endd may be zero for objects with one point).
        /// </summary>
        public CFKernelObject(IntPtr stub, IntPtr position, IntPtr endd)
        {
            nstub = stub;
            m_position = position;
            m_endd = endd;
        }
        public void BindFunctions(KernelObject_GetEngineObjectDelegate get_engine_object, KernelObject_GetConnectedPointDelegate get_connected_point)
        {
            // Wrapping in Some marks the callbacks as bound; until this runs both fields stay
            // None.
            m_GetEngineObject = FSharpOption<KernelObject_GetEngineObjectDelegate>.Some(get_engine_object);
            m_GetConnectedPoint = FSharpOption<KernelObject_GetConnectedPointDelegate>.Some(get_connected_point);
        }
        public FGLOBAL.CFEngineObjectBase GetEngineObject()
        {
            var callback = m_GetEngineObject;
            // An F# None option is represented as null, so this detects that BindFunctions has not
            // been called yet.
            if (callback == null)
                throw new Exception("m_GetEngineObject not assigned");
            return callback.Value(nstub);
        }
        /// <summary>
        /// The connect point at position (for a line, its A end).
        /// </summary>
        public CFConnectPoint GetConnectedPoint()
        {
            var callback = m_GetConnectedPoint;
            if (callback == null)
                throw new Exception("m_GetConnectedPoint not assigned");
            return callback.Value(nstub);
        }
        public Tuple<double, double> position
        {
            get
            {
                double[] xy = new double[2] { 0, 0 };
                System.Runtime.InteropServices.Marshal.Copy(m_position, xy, 0, 2);
                return new Tuple<double, double>(xy[0], xy[1]);
            }
        }
        /// <summary>
        /// Reads the second coordinate pair; m_endd must point at valid memory when this is read.
        /// </summary>
        public Tuple<double, double> endd
        {
            get
            {
                double[] xy = new double[2] { 0, 0 };
                System.Runtime.InteropServices.Marshal.Copy(m_endd, xy, 0, 2);
                return new Tuple<double, double>(xy[0], xy[1]);
            }
        }
        internal IntPtr nstub;
        internal IntPtr m_position;
        internal IntPtr m_endd;
        internal FSharpOption<KernelObject_GetEngineObjectDelegate> m_GetEngineObject;
        internal FSharpOption<KernelObject_GetConnectedPointDelegate> m_GetConnectedPoint;
    }
    /// <summary>
    /// Adds a native width and a second connect point at endd to the kernel object.
    /// </summary>
    [Serializable]
    public class CFKernel1DLine : CFKernelObject
    {
        public double width
        {
            get
            {
                double[] buffer = new double[1] { 0 };
                System.Runtime.InteropServices.Marshal.Copy(m_width, buffer, 0, 1);
                return buffer[0];
            }
        }
        internal IntPtr m_width;
        /// <summary>
        /// Bound separately from the base callbacks through BindEndConnectPoint and called without
        /// a null check.
        /// </summary>
        internal KernelObject_GetConnectedPointDelegate get_end_connect_point;
        /// <summary>
        /// width points to one double in native memory.
        /// </summary>
        public CFKernel1DLine(IntPtr stub, IntPtr position, IntPtr endd, IntPtr width) : base(stub, position, endd)
        {
            m_width = width;
        }
        /// <summary>
        /// The connect point at endd (the B end).
        /// </summary>
        public void BindEndConnectPoint(KernelObject_GetConnectedPointDelegate get_end_connect_point)
        {
            this.get_end_connect_point = get_end_connect_point;
        }
        public CFConnectPoint GetEndConnectedPoint()
        {
            return get_end_connect_point(nstub);
        }
        public double length
        {
            get
            {
                Tuple<double, double> a = position;
                Tuple<double, double> b = endd;
                // Reads both ends fresh from native memory each time, so length tracks any native
                // change to either end.
                return FGLOBAL.FPOINTD.Distance(a.Item1, a.Item2, b.Item1, b.Item2);
            }
        }
        /// <summary>
        /// The connect point at the other end of the line from cp.
        /// </summary>
        public CFConnectPoint GetOtherPoint(CFConnectPoint cp)
        {
            CFConnectPoint a = GetConnectedPoint();
            // Uses F# generic equality, which falls back to Equals; CFConnectPoint does not
            // override it, so this matches only when the callback returned the same instance as
            // cp.
            if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<CFConnectPoint>(a, cp))
                return GetEndConnectedPoint();
            // Also reached when cp is neither end, in which case the A end is returned.
            return a;
        }
        /// <summary>
        /// The end of the line that is not at point.
        /// </summary>
        public Tuple<double, double> GetPointNotEqual(Tuple<double, double> point)
        {
            Tuple<double, double> a = position;
            // Only the A end is tested: if point matches position the B end comes back, otherwise
            // position is returned even when point matches neither end.
            if (FGLOBAL.NumUtils.IsCoorEqual(a.Item1, point.Item1) && FGLOBAL.NumUtils.IsCoorEqual(a.Item2, point.Item2))
                return endd;
            return a;
        }
        /// <summary>
        /// The engine object (trace) that owns this line.
        /// </summary>
        public FGLOBAL.CFEngineObjectBase net_line
        {
            get { return GetEngineObject(); }
        }
    }
    /// <summary>
    /// All four callbacks take the stub handle of the object they are bound to.
    /// </summary>
    [Serializable]
    public delegate FGLOBAL.CFEngineObjectBase KernelObject_GetEngineObjectDelegate(System.IntPtr p0);
    [Serializable]
    public delegate CFConnectPoint KernelObject_GetConnectedPointDelegate(System.IntPtr p0);
    [Serializable]
    public delegate FGLOBAL.CFKernelObjectBase[] ConnectPoint_GetConnected1DLinesDelegate(System.IntPtr p0);
    [Serializable]
    public delegate FGLOBAL.CFEngineObjectBase ConnectPoint_GetConnectedPadDelegate(System.IntPtr p0);
}
