using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FSHARP;
using NativeBridge;
using Xunit;

/// <summary>
/// J14: the Eagle library import through the bridge's ConvertEagle on the libraries in data/eagle/libs: transistors.lbr (SMD package SOT23,
/// through-hole package TO92, device set NPN using both) and docs.lbr (a package SOT23 whose
/// elements all lie on layers the layer map leaves out).
/// </summary>
public unsafe class EagleTests
{
    private static readonly string Libs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "eagle", "libs");

    /// <summary>Runs the import from inDir; returns the devices and packages files and the status texts.</summary>
    private static (XElement devices, XElement packages, string status) Import(string inDir)
    {
        string outDir = Path.Combine(Path.GetTempPath(), "eagle-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(outDir);
        TextWriter console = Console.Out;
        var status = new StringWriter();
        Console.SetOut(status);
        try
        {
            Module1.ConvertEagle(null, Native.Ansi(inDir), Native.Ansi(outDir), Native.Ansi("Eagle"), null);
        }
        finally
        {
            Console.SetOut(console);
        }
        var result = (XElement.Load(Path.Combine(outDir, "Eagle_devices.xml")), XElement.Load(Path.Combine(outDir, "Eagle_packages.xml")), status.ToString());
        Directory.Delete(outDir, true);
        return result;
    }

    private static XElement Footprint(XElement packages, XElement device) =>
        packages.Element((string)device.Attribute("package"));

    [Fact]
    public void ConvertsDeviceSetAndItsSmdAndThroughHolePackages()
    {
        var (devices, packages, status) = Import(Libs);
        Assert.Contains("Done: 2 files, 3 footprints, 2 devices", status);

        XElement smdDevice = devices.Element("NPN-SOT23"), thDevice = devices.Element("NPN-TO92");
        Assert.Equal("Q", (string)smdDevice.Attribute("dname"));
        // Set, device and package names, then the first paragraph of the set's description,
        // escaped so the file stays XML.
        Assert.Equal("NPN -SOT23 SOT23 NPN transistor & \"switch\"", (string)smdDevice.Attribute("desc"));

        XElement sot23 = Footprint(packages, smdDevice);
        Assert.Equal("SMT", (string)sot23.Attribute("smtype"));
        string[] smd = sot23.Element("draw").Elements("smd").Select(e => e.ToString()).ToArray();
        Assert.Equal(new[]
        {
            "<smd name=\"1\" x=\"-0.950\" y=\"1.000\" rot=\"0\" dx=\"0.600\" dy=\"0.700\" />",
            "<smd name=\"2\" x=\"0.950\" y=\"1.000\" rot=\"0\" dx=\"0.600\" dy=\"0.700\" />",
            "<smd name=\"3\" x=\"0.000\" y=\"-1.000\" rot=\"90\" dx=\"0.600\" dy=\"0.700\" />",
        }, smd);
        // The silkscreen line is widened to the minimum; the tDocu line and rectangle and the
        // >VALUE text are on unmapped layers and leave nothing.
        Assert.Equal("<lineto x=\"1.400\" y=\"-0.600\" width=\"0.10\" />", sot23.Element("draw").Element("lineto").ToString());
        Assert.Single(sot23.Element("draw").Elements("moveto"));
        Assert.Null(sot23.Element("draw").Element("rectto"));
        // >NAME at (-1.5, 2): half the text length right, the shift up, Y negated.
        Assert.Equal("-0.50", (string)sot23.Element("designator").Attribute("x"));
        Assert.Equal("-2.50", (string)sot23.Element("designator").Attribute("y"));

        XElement to92 = Footprint(packages, thDevice);
        Assert.Equal("PTH", (string)to92.Attribute("smtype"));
        Assert.Equal(new[] { "0.000", "1.500", "0.000" }, to92.Element("draw").Elements("pad").Select(p => (string)p.Attribute("diameter")));
        Assert.Equal("-90.00", (string)to92.Element("draw").Element("arcto").Attribute("curve"));
        Assert.Equal("1.100", (string)to92.Element("draw").Element("hole").Attribute("drill"));
        Assert.Equal("0.50", (string)to92.Element("draw").Element("circle").Attribute("r"));
    }

    [Fact]
    public void PackageOnUnmappedLayersIsWrittenEmptyWithItsOwnIdAndDeviceLine()
    {
        var (devices, packages, _) = Import(Libs);
        // Both libraries have a package SOT23: the ids differ, and the one no device uses gets a
        // device line of its own.
        string used = (string)devices.Element("NPN-SOT23").Attribute("package");
        XElement own = devices.Elements().Single(d => (string)d.Attribute("dname") == "U");
        string docsId = (string)own.Attribute("package");
        Assert.NotEqual(used, docsId);
        Assert.Equal(docsId, own.Name.LocalName);
        Assert.Equal("SOT23", (string)own.Attribute("desc"));
        // Its tDocu line, bottom-side SMD and tDocu >NAME are all skipped: no drawing, no
        // designator, and with no SMD left it counts as through-hole.
        XElement docs = packages.Element(docsId);
        Assert.Empty(docs.Element("draw").Elements());
        Assert.Null(docs.Element("designator"));
        Assert.Equal("PTH", (string)docs.Attribute("smtype"));
    }

    [Fact]
    public void LibraryThatIsNotXmlIsReportedAndTheOthersAreConverted()
    {
        string inDir = Path.Combine(Path.GetTempPath(), "eagle-in-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(inDir);
        File.WriteAllText(Path.Combine(inDir, "a_broken.lbr"), "this is not an Eagle library");
        File.Copy(Path.Combine(Libs, "transistors.lbr"), Path.Combine(inDir, "b_transistors.lbr"));
        try
        {
            var (devices, packages, status) = Import(inDir);
            Assert.Contains("File: a_broken.lbr, error: ", status);
            Assert.Contains("Done: 1 files, 2 footprints, 2 devices", status);
            Assert.Equal(new[] { "NPN-SOT23", "NPN-TO92" }, devices.Elements().Select(d => d.Name.LocalName));
            Assert.Equal(2, packages.Elements().Count());
        }
        finally
        {
            Directory.Delete(inDir, true);
        }
    }
}
