/*
 * Calls the native bridge's Module1 exports with raw pointers, as the host does. Native.Ansi
 * copies a string into an unmanaged ANSI buffer. Native.Take copies a returned string and then
 * hands it to MFreeMem. The tests cover trace current, the point and wrapper helpers against their
 * memory layout, file writing and reading, folder cleaning, RTF to text, and JSON escaping.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using NativeBridge;
using Xunit;

/// <summary>Strings as the native program passes them: ANSI buffers, and returned ones freed with MFreeMem.</summary>
internal static unsafe class Native
{
    public static sbyte* Ansi(string s) => (sbyte*)Marshal.StringToHGlobalAnsi(s);

    public static string Take(sbyte* result)
    {
        // The copy runs up to the terminating zero byte and is made before the buffer is freed on
        // the next line.
        string text = new string(result);
        Module1.MFreeMem(result);
        return text;
    }
}

/// <summary>J1-J4: the bridge's own helpers, called through Module1 as the host calls them.</summary>
public unsafe class BridgeTests
{
    [Fact]
    public void TraceCurrentGrowsWithWidthAndHalvesOnInnerLayers()
    {
        // 10 mil (25.4 native) of 1 oz copper on an outer layer carries about 1 A at a 10 degree rise.
        double outer = Module1.MGetAmperage(25.4, 1, 0);
        Assert.InRange(outer, 0.8, 1.2);
        // An inner layer carries exactly half the outer current, compared to six decimals.
        Assert.Equal(outer / 2, Module1.MGetAmperage(25.4, 1, 1), 6);
        Assert.True(Module1.MGetAmperage(254, 1, 0) > outer);
        Assert.Equal(8, Module1.MIncr(7));
    }

    [Fact]
    public void PointHelpersWorkOnTwoAdjacentDoublesAndTheWrapperPointerSitsFourBytesIn()
    {
        // Each pair of adjacent doubles stands in for a POINTD laid out as x, then y.
        double* a = stackalloc double[2], b = stackalloc double[2];
        Module1.SetPoint((POINTD*)a, 1.5, -2);
        Assert.Equal((1.5, -2.0), (a[0], a[1]));
        Module1.InitPoint((POINTD*)b, (POINTD*)a);
        Assert.Equal((1.5, -2.0), (b[0], b[1]));
        Module1.ResetPoint((POINTD*)a);
        Assert.Equal((0.0, 0.0), (a[0], a[1]));
        // AssignPoint copies b into a and returns its first argument.
        Assert.True(Module1.AssignPoint((POINTD*)a, (POINTD*)b) == (POINTD*)a && a[1] == -2);
        Module1.InitPoint((POINTD*)b);
        Assert.Equal((0.0, 0.0), (b[0], b[1]));

        // Four bytes, then a pointer: GetWrapperPointer has to read back the pointer stored at
        // offset 4.
        byte* wrapper = stackalloc byte[4 + sizeof(void*)];
        *(void**)(wrapper + 4) = a;
        Assert.True(Module1.GetWrapperPointer((CMWrapper*)wrapper) == a);
        Module1.FreeWrapperString((CMWrapper*)wrapper, Native.Ansi("a returned string"));
    }

    [Fact]
    public void FileAndTextUtilities()
    {
        string dir = Path.Combine(Path.GetTempPath(), "bridge-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "sub"));
        string file = Path.Combine(dir, "a.txt");
        // MWriteFile reports 1 on success and 0 when the target folder does not exist, as the
        // write under no/such below shows.
        Assert.Equal(1, Module1.MWriteFile(Native.Ansi(file), Native.Ansi("line 1\r\nline 2")));
        Assert.Equal("line 1\r\nline 2", Native.Take(Module1.MReadFile(Native.Ansi(file))));
        Assert.Equal(0, Module1.MWriteFile(Native.Ansi(Path.Combine(dir, "no", "such", "dir.txt")), Native.Ansi("x")));

        // The folder is emptied and kept.
        Module1.MCleanDirectory(Native.Ansi(dir));
        Assert.True(Directory.Exists(dir));
        Assert.Empty(Directory.GetFileSystemEntries(dir));
        // Reading a file that is gone returns a text starting with ***ERROR: instead of failing.
        Assert.StartsWith("***ERROR: ", Native.Take(Module1.MReadFile(Native.Ansi(file))));
        Directory.Delete(dir);

        string rtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}{\colortbl;\red0\green0\blue0;}\f0 Caf\'e9 {\b bold}\par second\tab line\par}";
        // The font and colour tables are dropped, \'e9 becomes é, \par becomes a CRLF and \tab
        // becomes a tab, while the bold group keeps its text.
        Assert.Equal("Café bold\r\nsecond\tline\r\n", Native.Take(Module1.MRTF2Text(Native.Ansi(rtf))));
        Assert.Equal("say \\\"hi\\\"\\n\\\\ \\t", Native.Take(Module1.MEscapeForJson(Native.Ansi("say \"hi\"\n\\ \t"))));
    }
}
