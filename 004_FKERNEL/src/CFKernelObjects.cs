using System;
using Microsoft.FSharp.Core;

namespace FKERNEL
{
    [Serializable]
    public class CFKernel1DCircle : CFKernelObject
    {
        internal IntPtr m_radius;
        /// <summary>
        /// position points to the centre (x, y); radius to one double in native memory.
        /// </summary>
        public CFKernel1DCircle(IntPtr stub, IntPtr position, IntPtr radius) : base(stub, position, IntPtr.Zero)
        {
            m_radius = radius;
        }
        public double Radius
        {
            get
            {
                double[] buffer = new double[1] { 0 };
                System.Runtime.InteropServices.Marshal.Copy(m_radius, buffer, 0, 1);
                return buffer[0];
            }
        }
    }
    /// <summary>
    /// A kernel object with an area (pad, hole, text, box); position points to its reference point.
    /// </summary>
    [Serializable]
    public class CFKernel2DObject : CFKernelObject
    {
        public CFKernel2DObject(IntPtr stub, IntPtr position) : base(stub, position, IntPtr.Zero)
        {
        }
    }
    /// <summary>
    /// Measures the clearance between two kernel objects in the native kernel: 0 or less means they
    /// touch or overlap.
    /// </summary>
    [Serializable]
    public class CFKernelDistanceMeasurer
    {
        internal IntPtr nthis;
        internal KernelDistanceMeasurer_GetDistanceDelegate m_GetDistance;
        internal KernelDistanceMeasurer_SetProcessTextsDelegate m_SetProcessTexts;
        public CFKernelDistanceMeasurer(IntPtr this_ptr, KernelDistanceMeasurer_GetDistanceDelegate get_distance, KernelDistanceMeasurer_SetProcessTextsDelegate set_process_texts)
        {
            nthis = this_ptr;
            m_GetDistance = get_distance;
            m_SetProcessTexts = set_process_texts;
        }
        public double GetDistance(CFKernelObject k1, CFKernelObject k2)
        {
            return m_GetDistance(nthis, k1.nstub, k2.nstub);
        }
        /// <summary>
        /// 1 takes texts into the measuring, 0 leaves them out.
        /// </summary>
        public void SetProcessTexts(int process)
        {
            m_SetProcessTexts(nthis, process);
        }
    }
    [Serializable]
    public delegate double KernelDistanceMeasurer_GetDistanceDelegate(IntPtr p, IntPtr p_obj1, IntPtr p_obj2);
    [Serializable]
    public delegate void KernelDistanceMeasurer_SetProcessTextsDelegate(IntPtr p, int process);
}
