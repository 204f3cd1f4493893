using System;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace FKERNEL
{
    [Serializable]
    public class CFConnectPoint
    {
        internal System.IntPtr m_this;
        internal System.IntPtr m_position;
        internal System.IntPtr mstub;
        public System.IntPtr nthis {
            get { return m_this; }
        }
        internal ConnectPoint_GetConnectedPadDelegate m_GetConnectedPad;
        internal ConnectPoint_GetConnected1DLinesDelegate m_GetConnected1DLines;
        public FGLOBAL.CFKernelObjectBase[] GetConnected1DLines()
        {
            // The callback receives mstub, not m_this. The delegate must be assigned before this
            // call, otherwise it throws.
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
                double[] kt = new double[2] { 0, 0 };
                // Reads two consecutive doubles (16 bytes) from native memory on every access, so
                // each tuple is a snapshot of the current native values. m_position must stay
                // valid while this object is used.
                System.Runtime.InteropServices.Marshal.Copy(m_position, kt, 0, 2);
                return new Tuple<double, double>(kt[0] * 1, kt[1] * 1);
            }
        }
    }
    [Serializable]
    public class CFKernelObject : FGLOBAL.CFKernelObjectBase
    {
        public Tuple<double, double> position
        {
            get
            {
                double[] kt = new double[2] { 0, 0 };
                System.Runtime.InteropServices.Marshal.Copy(m_position, kt, 0, 2);
                return new Tuple<double, double>(kt[0] * 1, kt[1] * 1);
            }
        }
        public Tuple<double, double> endd
        {
            get
            {
                double[] kt = new double[2] { 0, 0 };
                System.Runtime.InteropServices.Marshal.Copy(m_endd, kt, 0, 2);
                return new Tuple<double, double>(kt[0] * 1, kt[1] * 1);
            }
        }
        internal IntPtr nstub;
        internal IntPtr m_position;
        internal IntPtr m_endd;
        /// <summary>
        /// Wrapped in an option so that None marks an object without this callback.
        /// </summary>
        internal FSharpOption<KernelObject_GetEngineObjectDelegate> m_GetEngineObject;
        internal FSharpOption<KernelObject_GetConnectedPointDelegate> m_GetConnectedPoint;
    }
    [Serializable]
    public class CFKernel1DLine : CFKernelObject
    {
        public double width
        {
            get
            {
                double[] kt = new double[1] { 0 };
                // Unlike the positions, the width is a single double.
                System.Runtime.InteropServices.Marshal.Copy(m_width, kt, 0, 1);
                return kt[0] * 1;
            }
        }
        internal IntPtr m_width;
        /// <summary>
        /// This is a separate field from CFKernelObject.nstub, so code holding a base reference
        /// reads the other one.
        /// </summary>
        internal IntPtr nstub;
        internal KernelObject_GetConnectedPointDelegate get_end_connect_point;
    }
    [Serializable]
    public delegate FGLOBAL.CFEngineObjectBase KernelObject_GetEngineObjectDelegate(System.IntPtr p0);
    [Serializable]
    public delegate CFConnectPoint KernelObject_GetConnectedPointDelegate(System.IntPtr p0);
    [Serializable]
    public delegate FGLOBAL.CFKernelObjectBase[] ConnectPoint_GetConnected1DLinesDelegate(System.IntPtr p0);
    [Serializable]
    public delegate FGLOBAL.CFEngineObjectBase ConnectPoint_GetConnectedPadDelegate(System.IntPtr p0);
}
