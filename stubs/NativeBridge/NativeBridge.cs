// Stand-ins for the native CAD program's own types that the bridge (003_part/src/Module1.cs) and the
// Eagle import take: POINTD, CMWrapper and CNETEagleConverter are the native structs, laid out the
// way Module1 reads them; CMWnd is the program's window handle wrapper, which here prints the
// status text to the console instead of showing it in the window.
using System;
using System.Runtime.InteropServices;

namespace NativeBridge
{
    /// <summary>The native point: X at byte offset 0 and Y at byte offset 8.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINTD
    {
        public double X;
        public double Y;
    }

    /// <summary>The native wrapper: 4 bytes, then the pointer-sized field GetWrapperPointer reads.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CMWrapper
    {
        public int m_nHeader;
        public IntPtr m_pObject;
    }

    /// <summary>The native converter object ConvertEagle is called on; Module1 reads nothing from it.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CNETEagleConverter
    {
        public IntPtr m_pObject;
    }

    /// <summary>The native window a job reports its status text to.</summary>
    public class CMWnd
    {
        public IntPtr m_hWnd;

        public CMWnd(IntPtr hWnd)
        {
            m_hWnd = hWnd;
        }

        public void MSetWindowText(string text)
        {
            Console.WriteLine(text);
        }
    }
}
