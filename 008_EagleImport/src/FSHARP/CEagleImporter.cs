using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using EagleImport;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using NativeBridge;

namespace FSHARP
{
    /// <summary>
    /// Converts the Eagle XML libraries (.lbr) of a folder into one devices file and one packages
    /// file in the output folder, named after the branch: &lt;branch&gt;_devices.xml and
    /// &lt;branch&gt;_packages.xml. The converters of EagleConverters do the work per file and call
    /// back into the members below.
    /// </summary>
    public class CEagleImporter
    {
        internal string m_InputDir;

        internal string m_OutDir;

        internal string m_Branch;

        internal CMWnd m_staticStatus;

        /// <summary>
        /// Each entry is "Eagle layer name:destination layer". Elements on Eagle layers not listed
        /// here are skipped. The first entry's layer is also the layer of elements without a layer
        /// attribute (pads, holes).
        /// </summary>
        internal FSharpList<string> LAYER_MAP = ListModule.OfArray(new[] { "Top:TOP", "tPlace:SILK", "tNames:SILK" });

        /// <summary>The only destination layer that is written as a layer attribute; the rest is silkscreen.</summary>
        internal string P2P_ATTRIBUTE_LAYER = "TOP";

        internal double MIN_LINE_WIDTH = 0.1;

        internal double DesignatorTextLen = 2.0;

        internal double DesignatorVerticalShift = 0.5;

        internal Point NoPoint = new Point(0.0, 0.0, false);

        internal string m_ItemDescriptionPattern = "$DEVSET_NAME$ $DEVICE_NAME$ $PACKAGE_NAME$ $DEVSET_DESCR$";

        internal int MAX_ITEM_DESCRIPTION_LEN = 255;

        internal FSharpFunc<string, FSharpFunc<string, string>> ReplaceDevsetNameMarker;

        internal FSharpFunc<string, FSharpFunc<string, string>> ReplaceDevsetDescrMarker;

        internal FSharpFunc<string, FSharpFunc<string, string>> ReplaceDeviceNameMarker;

        internal FSharpFunc<string, FSharpFunc<string, string>> ReplacePackageNameMarker;

        internal FSharpFunc<string, FSharpFunc<string, string>> ReplacePackageDescrMarker;

        // Every id written as a tag, so device ids and footprint ids never meet twice.
        private HashSet<string> m_UsedIDs = new HashSet<string>();

        // The same package of the same file always gets the same footprint id.
        private Dictionary<Tuple<string, int>, string> m_FootprintIDs = new Dictionary<Tuple<string, int>, string>();

        public CEagleImporter(string inputDir, string outDir, string branch, CMWnd wnd)
        {
            this.m_InputDir = inputDir;
            this.m_OutDir = outDir;
            this.m_Branch = branch;
            this.m_staticStatus = wnd;
            this.ReplaceDevsetNameMarker = new EagleConverters.ReplacerForDevsetName(this, "$DEVSET_NAME$");
            this.ReplaceDevsetDescrMarker = new EagleConverters.ReplacerForDevsetDescr(this, "$DEVSET_DESCR$");
            this.ReplaceDeviceNameMarker = new EagleConverters.ReplacerForDeviceName(this, "$DEVICE_NAME$");
            this.ReplacePackageNameMarker = new EagleConverters.ReplacerForPackageName(this, "$PACKAGE_NAME$");
            this.ReplacePackageDescrMarker = new EagleConverters.ReplacerForPackageDescr(this, "$PACKAGE_DESCR$");
        }

        /// <summary>
        /// Folds LibraryFileProcessor over the .lbr files in name order. A file that fails is
        /// reported in the status text and the fold goes on with the next file and the same counts.
        /// </summary>
        public void Go()
        {
            string[] files = Directory.GetFiles(this.m_InputDir, "*.lbr");
            Array.Sort(files, StringComparer.Ordinal);
            StreamWriter file_devices = new StreamWriter(Path.Combine(this.m_OutDir, this.m_Branch + "_devices.xml"));
            StreamWriter file_packages = new StreamWriter(Path.Combine(this.m_OutDir, this.m_Branch + "_packages.xml"));
            file_devices.Write("<devices>\n");
            file_packages.Write("<packages>\n");
            FSharpFunc<Tuple<int, int, int>, FSharpFunc<string, Tuple<int, int, int>>> processFile = new EagleConverters.LibraryFileProcessor(this, file_devices, file_packages);
            Tuple<int, int, int> counts = new Tuple<int, int, int>(0, 0, 0);
            foreach (string file in files)
            {
                try
                {
                    counts = FSharpFunc<Tuple<int, int, int>, string>.InvokeFast<Tuple<int, int, int>>(processFile, counts, file);
                }
                catch (Exception ex)
                {
                    FSharpFunc<string, FSharpFunc<string, string>> errorFormat = ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("File: %s, error: %s"));
                    this.m_staticStatus.MSetWindowText(FSharpFunc<string, string>.InvokeFast<string>(new EagleConverters.StringFormat2(errorFormat), this.GetFileDirAndName(file).Item2, ex.Message));
                }
            }
            file_devices.Write("</devices>\n");
            file_packages.Write("</packages>\n");
            file_devices.Close();
            file_packages.Close();
            FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> doneFormat = ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<int, int, int>>("Done: %d files, %d footprints, %d devices"));
            this.m_staticStatus.MSetWindowText(FSharpFunc<int, int>.InvokeFast<int, string>(new EagleConverters.DoneStatusFormat3(doneFormat), counts.Item1, counts.Item2, counts.Item3));
        }

        public XName xns(string name)
        {
            return XName.Get(name);
        }

        /// <summary>The attribute's text, "" when the element has no such attribute.</summary>
        public string GetAttr(string name, XElement elem)
        {
            XAttribute attr = elem.Attribute(this.xns(name));
            if (attr == null)
            {
                return "";
            }
            return attr.Value;
        }

        public int GetAttrInt(string name, int defaultValue, XElement elem)
        {
            string text = this.GetAttr(name, elem);
            if (string.Equals(text, ""))
            {
                return defaultValue;
            }
            return int.Parse(text, CultureInfo.InvariantCulture);
        }

        public double GetAttrDouble(string name, XElement elem)
        {
            return double.Parse(this.GetAttr(name, elem), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>A length in the library's own unit (mm), which the output keeps.</summary>
        public double GetAttrDoubleNative(string name, XElement elem)
        {
            return this.GetAttrDouble(name, elem);
        }

        /// <summary>The first child element of that name; throws KeyNotFoundException when there is none.</summary>
        public XElement GetChldNode(string name, XElement elem)
        {
            return SeqModule.Find<XElement>(new EagleConverters.ElementNameMatcher(name), elem.Elements());
        }

        public XElement GetChldNodeByAttr(string attr_name, string attr_value, XElement elem)
        {
            return SeqModule.Find<XElement>(new EagleConverters.AttrValueMatcher(this, attr_name, attr_value), elem.Elements());
        }

        public Tuple<string, string> GetFileDirAndName(string path)
        {
            return new Tuple<string, string>(Path.GetDirectoryName(path), Path.GetFileName(path));
        }

        /// <summary>The draw command of an element name: "smd" gives "SMD".</summary>
        public string DrawCommand(string name)
        {
            return name.ToUpperInvariant();
        }

        public string Replace(string marker, string replacer, string str)
        {
            return str.Replace(marker, replacer);
        }

        public string UndoubleUnderscores(string str)
        {
            return Regex.Replace(str, "_+", "_");
        }

        public string UndoubleSpaces(string str)
        {
            return Regex.Replace(str, " +", " ");
        }

        public string TrimStr(string str)
        {
            return str.Trim();
        }

        /// <summary>
        /// An Eagle description as one attribute-safe line: its first paragraph (Eagle descriptions
        /// start with a title), HTML tags removed, XML special characters escaped.
        /// </summary>
        public string PrepareDescriptionItem(string text)
        {
            string paragraphs = Regex.Replace(text, "(?i)<(p|br)\\b[^>]*>", "\n");
            string plain = EagleConverters.RegexRemover.Instance.Invoke("<[^>]*>", paragraphs);
            string firstParagraph = "";
            foreach (string line in plain.Split('\n'))
            {
                if (!string.Equals(this.TrimStr(line), ""))
                {
                    firstParagraph = line;
                    break;
                }
            }
            string escaped = firstParagraph.Replace("&", "&amp;").Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;");
            return this.TrimStr(this.UndoubleSpaces(Regex.Replace(escaped, "\\s", " ")));
        }

        /// <summary>A valid XML name from any text: other characters become '_', and a name that
        /// does not start with a letter or '_' gets a leading '_'.</summary>
        private string MakeXmlName(string name)
        {
            string id = Regex.Replace(name, "[^A-Za-z0-9_.-]", "_");
            if (id.Length == 0 || !(char.IsLetter(id[0]) || id[0] == '_'))
            {
                id = "_" + id;
            }
            return id;
        }

        private string MakeUniqueID(string id)
        {
            string unique = id;
            int n = 2;
            while (!this.m_UsedIDs.Add(unique))
            {
                unique = id + "_" + n.ToString(CultureInfo.InvariantCulture);
                n++;
            }
            return unique;
        }

        public string MakeFootprintID(string packageName, int files_count)
        {
            Tuple<string, int> key = new Tuple<string, int>(packageName, files_count);
            string id;
            if (!this.m_FootprintIDs.TryGetValue(key, out id))
            {
                id = this.MakeUniqueID(this.MakeXmlName(packageName));
                this.m_FootprintIDs[key] = id;
            }
            return id;
        }

        public string MakeDeviceID(string deviceName)
        {
            return this.MakeUniqueID(this.MakeXmlName(deviceName));
        }

        /// <summary>Silkscreen lines are at least MIN_LINE_WIDTH wide; lines on the attribute layer keep theirs.</summary>
        public double AdjustLineWidth(double width, string layer)
        {
            if (!string.Equals(layer, this.P2P_ATTRIBUTE_LAYER) && width < this.MIN_LINE_WIDTH)
            {
                return this.MIN_LINE_WIDTH;
            }
            return width;
        }

        /// <summary>Eagle's rot attribute ("R90", "MR180", none) as whole degrees.</summary>
        private int GetRotation(XElement elem)
        {
            string degrees = EagleConverters.RegexRemover.Instance.Invoke("[^0-9.]", this.GetAttr("rot", elem));
            if (string.Equals(degrees, ""))
            {
                return 0;
            }
            return (int)double.Parse(degrees, CultureInfo.InvariantCulture);
        }

        /// <summary>An SMD pad: name, centre (Y negated), rotation, size.</summary>
        public Tuple<string, Point> ConvertSmd(XElement elem)
        {
            FSharpList<double> c = SeqModule.ToList<double>(new EagleConverters.DesignatorCoordSequence(this, elem, null, 0, 0.0));
            FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>>> format = ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>>>, Unit, string, string, Tuple<string, double, double, int, double, double>>("<smd name=\"%s\" x=\"%.3f\" y=\"%.3f\" rot=\"%d\" dx=\"%.3f\" dy=\"%.3f\"/>"));
            FSharpFunc<double, string> last = FSharpFunc<string, double>.InvokeFast<double, int, double, FSharpFunc<double, string>>(new EagleConverters.SmdFormat6(format), this.GetAttr("name", elem), c[0], -c[1], this.GetRotation(elem), c[2]);
            return new Tuple<string, Point>(last.Invoke(c[3]), this.NoPoint);
        }

        /// <summary>A through-hole pad: name, centre (Y negated), rotation, diameter (0 when Eagle
        /// leaves it automatic) and drill.</summary>
        public Tuple<string, Point> ConvertPad(XElement elem)
        {
            FSharpList<double> c = SeqModule.ToList<double>(new EagleConverters.PadDrillCoordSequence(this, elem, null, 0, 0.0));
            double diameter = string.Equals(this.GetAttr("diameter", elem), "") ? 0.0 : this.GetAttrDoubleNative("diameter", elem);
            FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>>> format = ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>>>, Unit, string, string, Tuple<string, double, double, int, double, double>>("<pad name=\"%s\" x=\"%.3f\" y=\"%.3f\" rot=\"%d\" diameter=\"%.3f\" drill=\"%.3f\"/>"));
            FSharpFunc<double, string> last = FSharpFunc<string, double>.InvokeFast<double, int, double, FSharpFunc<double, string>>(new EagleConverters.PadFormat6(format), this.GetAttr("name", elem), c[0], -c[1], this.GetRotation(elem), diameter);
            return new Tuple<string, Point>(last.Invoke(c[2]), this.NoPoint);
        }

        /// <summary>A non-plated hole: centre (Y negated), rotation, diameter equal to the drill.</summary>
        public Tuple<string, Point> ConvertHole(XElement elem)
        {
            FSharpList<double> c = SeqModule.ToList<double>(new EagleConverters.HoleCoordSequence(this, elem, null, 0, 0.0));
            FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>> format = ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>>, Unit, string, string, Tuple<double, double, int, double, double>>("<hole x=\"%.3f\" y=\"%.3f\" rot=\"%d\" diameter=\"%.3f\" drill=\"%.3f\"/>"));
            return new Tuple<string, Point>(FSharpFunc<double, double>.InvokeFast<int, double, double, string>(new EagleConverters.HoleFormat5(format), c[0], -c[1], this.GetRotation(elem), c[2], c[2]), this.NoPoint);
        }

        /// <summary>
        /// Texts are not drawn. The &gt;NAME placeholder gives the designator anchor (Y negated).
        /// </summary>
        public Tuple<string, Point> ConvertText(XElement elem)
        {
            if (string.Equals(elem.Value, ">NAME"))
            {
                FSharpList<double> c = SeqModule.ToList<double>(new EagleConverters.PointCoordSequence(this, elem, null, 0, 0.0));
                return new Tuple<string, Point>("", new Point(c[0], -c[1], true));
            }
            return new Tuple<string, Point>("", this.NoPoint);
        }
    }
}
