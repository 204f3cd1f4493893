// Stand-in for the native CAD program's engine: an in-memory board read from a small JSON file. It
// creates the engine objects (FENGINE) and kernel objects (FKERNEL) through their constructors and
// Bind* methods and answers every callback they make (Delegates.cs, FKERNEL KernelObjectsAndConnectPoints.cs) from the board.
//
// Board file (JSON). All lengths and coordinates are in mm (converted with mm.to_native; y grows
// downward). Keys not needed may be left out.
// {
//   "clearance": 0.2,                  gap between copper of different nets (default 0.2)
//   "layers": [ {"name": "Top", "kind": "copper"} ],   kinds: copper, silk, attribute, board;
//       default: Top, Bottom (copper), TopSilk, BottomSilk (silk), TopAssy, BottomAssy (attribute),
//       Board (board)
//   "outline": [[0,0], [50,0], [50,30], [0,30]],      closed board outline: lines 0.1 wide on the
//       first board layer
//   "objects": [ object, ... ]
// }
// object: "type" and the keys of its type; "name", "layer", "net" where they apply.
//   trace:  "from": [x,y], "to": [x,y], "width"; "locked": true (illegal to simplify),
//           "router": true (added by the router)
//   circle: "at", "diameter", "width" (line width, default 0.1)
//   pad:    "at", "shape": "round" | "rect", "diameter" (round) or "size": [w,h] (rect),
//           "hole": drill diameter (0 or missing: surface-mount). Layer default: Top (Bottom for a
//           footprint on the bottom side). A pad with a hole reaches every copper layer.
//   via:    "at", "diameter", "hole", "layers": [...] (default all copper layers); it gets one pad
//           per layer (master: the via) and a hole
//   hole:   "at", "diameter" (unplated hole, every copper layer)
//   text:   "at" (centre), "size": [w,h], "text"
//   box:    "from": [x1,y1], "to": [x2,y2], "width": four lines (a rectangle) on its layer
//   footprint: "name" (designator), "at" (reference point), "side": "top" | "bottom",
//           "pads": [pad, ...], "objects": [trace/circle/text/box, ...]; the coordinates of its
//           pads and objects are relative to "at" (no rotation). Layer default of its objects:
//           TopSilk (BottomSilk on the bottom side).
// Engine object kinds (CFEngine.GetObjects, FGLOBAL.EngineObjectType): Trace, Circle, Pad, Via,
// Hole, Text, Box and Footprint (both: the footprints) and BoardLayerOutline (every object on a board-kind layer);
// every object of the kind, those inside footprints and vias included; deleted objects are left out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using FENGINE;
using FGLOBAL;
using FKERNEL;
using Newtonsoft.Json.Linq;

public partial class Board : IDisposable
{
    public class Layer
    {
        public string Name, Kind;
        public CFEngineLayer Engine;
        public bool IsCopper => Kind == "copper";
    }

    /// <summary>One object of the board with its engine and kernel objects.</summary>
    public class Item
    {
        public IntPtr Handle;
        public string Type, Name = "", Text = "";
        public Layer Layer;
        public CFEngineNet Net;
        public Item Master;
        public List<Item> Children = new List<Item>();
        public CFEngineObject Engine;
        public CFKernelObject Kernel;
        public EngineObjectType Kind;
        public bool Deleted, Locked, Router, OnTop = true, Round = true;
        /// <summary>Native memory: position (x, y), end (x, y), width (or radius) the kernel reads.</summary>
        public IntPtr Pos, End, Width, TypePtr;
        public double W, H, Diameter, Hole;
        public List<Layer> Layers = new List<Layer>();
        public Item HoleItem;

        public Tuple<double, double> At => Read(Pos);
        public Tuple<double, double> To => Read(End);
        public double LineWidth => ReadD(Width);
    }

    public IntPtr Handle { get; } = new IntPtr(0x7000);
    public CFEngine Engine;
    public CFKernelDistanceMeasurer Measurer;
    public double Clearance;
    public readonly List<Layer> Layers = new List<Layer>();
    public readonly List<Item> Items = new List<Item>();
    public readonly Dictionary<string, CFEngineNet> Nets = new Dictionary<string, CFEngineNet>();
    /// <summary>What the engine did to the board: deletions, trace changes, errors, one line each.</summary>
    public readonly List<string> Log = new List<string>();
    public readonly List<Tuple<string, int, IntPtr, IntPtr>> Errors = new List<Tuple<string, int, IntPtr, IntPtr>>();
    public readonly List<IntPtr> InvolvedTraces = new List<IntPtr>();
    public int EndOps;
    public bool ProcessTexts;

    // Function pointers the layer and object callbacks get back; never called, only compared.
    public static readonly IntPtr IsSilkFunc = new IntPtr(0x101), IsAttrFunc = new IntPtr(0x102), IsBoardFunc = new IntPtr(0x103), Func = new IntPtr(0x100);

    readonly Dictionary<IntPtr, Item> byHandle = new Dictionary<IntPtr, Item>();
    readonly Dictionary<IntPtr, Layer> layerByHandle = new Dictionary<IntPtr, Layer>();
    readonly Dictionary<IntPtr, string> netNames = new Dictionary<IntPtr, string>();
    readonly Dictionary<string, CFConnectPoint> points = new Dictionary<string, CFConnectPoint>();
    readonly Dictionary<IntPtr, Tuple<Layer, IntPtr>> pointData = new Dictionary<IntPtr, Tuple<Layer, IntPtr>>();
    readonly List<IntPtr> memory = new List<IntPtr>();
    readonly List<Action> undo = new List<Action>();
    /// <summary>Further callbacks (of the pieces in Board.*.cs), kept referenced while the board lives.</summary>
    readonly List<Delegate> keep = new List<Delegate>();
    int next = 0x1000;

    // The callbacks, kept referenced for as long as the board lives.
    readonly EngineObject_GetBoundRectDelegate getBoundRect;
    readonly EngineObject_GetNameDelegate getName;
    readonly EngineObject_GetIntersectingObjectsDelegate getIntersecting;
    readonly EngineObject_GetNetDelegate getNet;
    readonly EngineObject_SetNetDelegate setNet;
    readonly EngineObject_GetLayerDelegate getLayer;
    readonly EngineObject_GetIntersectionGroupPtrDelegate getGroup;
    readonly KernelObject_GetEngineObjectDelegate getEngineObject;
    readonly KernelObject_GetConnectedPointDelegate getStartPoint, getEndPoint;
    readonly ConnectPoint_GetConnectedPadDelegate getConnectedPad;
    readonly ConnectPoint_GetConnected1DLinesDelegate getConnectedLines;

    public Board()
    {
        getBoundRect = (p, f) => Bound(Find(p));
        getName = (p, f) => Find(p).Name;
        getIntersecting = (p, f) => Intersecting(Find(p)).Select(i => (CFEngineObjectBase)i.Engine).ToArray();
        getNet = (p, f) => Find(p).Net;
        setNet = (p, f, net) => SetNet(Find(p), net);
        getLayer = (p, f) => Find(p).Layer?.Engine;
        getGroup = p => Find(p).Net?.nthis ?? IntPtr.Zero;
        getEngineObject = p => Find(p).Engine;
        getStartPoint = p => Point(Find(p), false);
        getEndPoint = p => Point(Find(p), true);
        getConnectedPad = p => PadAt(p)?.Engine;
        getConnectedLines = p => LinesAt(p).Select(i => (CFKernelObjectBase)i.Kernel).ToArray();
        Engine = new CFEngine(Handle, IntPtr.Zero, (p, type) => GetObjects((EngineObjectType)type), p => Nets.Values.ToArray(), p => EndOps++, (p, obj) => Delete(Find(obj)));
        Measurer = new CFKernelDistanceMeasurer(Handle, (p, a, b) => MeasureDistance(Find(a), Find(b)), (p, process) => ProcessTexts = process != 0);
        Engine.SetDesignVerificator(new CFDesignVerificator(Measurer));
    }

    public static Board Load(string path) => Parse(File.ReadAllText(path));

    public static Board Parse(string json)
    {
        var board = new Board();
        var root = JObject.Parse(json);
        board.Clearance = mm.to_native((double?)root["clearance"] ?? 0.2);
        var layers = root["layers"] as JArray ?? JArray.Parse("[{name:'Top',kind:'copper'},{name:'Bottom',kind:'copper'},{name:'TopSilk',kind:'silk'},{name:'BottomSilk',kind:'silk'},{name:'TopAssy',kind:'attribute'},{name:'BottomAssy',kind:'attribute'},{name:'Board',kind:'board'}]");
        foreach (var l in layers)
            board.AddLayer((string)l["name"], (string)l["kind"] ?? "copper");
        if (root["outline"] is JArray outline)
        {
            var layer = board.Layers.First(l => l.Kind == "board");
            for (int i = 0; i < outline.Count; i++)
                board.AddLine(null, "trace", layer, P(outline[i]), P(outline[(i + 1) % outline.Count]), mm.to_native(0.1), "", null);
        }
        foreach (JObject o in root["objects"] ?? new JArray())
            board.AddObject(o, null, Tuple.Create(0.0, 0.0));
        return board;
    }

    // ---- building ----

    static Tuple<double, double> P(JToken t) => t == null ? Tuple.Create(0.0, 0.0) : Tuple.Create(mm.to_native((double)t[0]), mm.to_native((double)t[1]));
    static double L(JToken t, double dflt = 0) => mm.to_native(t == null ? dflt : (double)t);
    static Tuple<double, double> Add(Tuple<double, double> a, Tuple<double, double> b) => Tuple.Create(a.Item1 + b.Item1, a.Item2 + b.Item2);

    void AddLayer(string name, string kind)
    {
        var layer = new Layer { Name = name, Kind = kind };
        var handle = NewHandle();
        layer.Engine = new CFEngineLayer(handle, IsSilkFunc, IsAttrFunc, IsBoardFunc, IsTypeOf);
        layerByHandle[handle] = layer;
        Layers.Add(layer);
    }

    bool IsTypeOf(IntPtr p, IntPtr func)
    {
        var kind = layerByHandle[p].Kind;
        return func == IsSilkFunc ? kind == "silk" : func == IsAttrFunc ? kind == "attribute" : func == IsBoardFunc && kind == "board";
    }

    public Layer GetLayerByName(string name) => Layers.FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase)) ?? throw new Exception("no layer " + name);

    public CFEngineNet GetNetByName(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        if (!Nets.TryGetValue(name, out var net))
        {
            net = new CFEngineNet(NewHandle());
            Nets[name] = net;
            netNames[net.nthis] = name;
        }
        return net;
    }

    public string NetName(CFEngineNet net) => net == null ? "" : netNames[net.nthis];

    IntPtr NewHandle() => new IntPtr(next++);

    IntPtr Alloc(params double[] values)
    {
        var p = Marshal.AllocHGlobal(8 * Math.Max(values.Length, 2));
        Marshal.Copy(values, 0, p, values.Length);
        memory.Add(p);
        return p;
    }

    static Tuple<double, double> Read(IntPtr p)
    {
        var v = new double[2];
        Marshal.Copy(p, v, 0, 2);
        return Tuple.Create(v[0], v[1]);
    }

    static double ReadD(IntPtr p)
    {
        var v = new double[1];
        Marshal.Copy(p, v, 0, 1);
        return v[0];
    }

    Item AddObject(JObject o, Item master, Tuple<double, double> origin)
    {
        string type = (string)o["type"];
        string name = (string)o["name"] ?? "";
        var net = GetNetByName((string)o["net"]);
        bool top = master == null || master.OnTop;
        Layer layer = o["layer"] != null ? GetLayerByName((string)o["layer"]) : null;
        switch (type)
        {
            case "trace":
                var t = AddLine(master, "trace", layer ?? GetLayerByName(master != null ? (top ? "TopSilk" : "BottomSilk") : "Top"), Add(origin, P(o["from"])), Add(origin, P(o["to"])), L(o["width"], 0.25), name, net);
                t.Locked = (bool?)o["locked"] ?? false;
                t.Router = (bool?)o["router"] ?? false;
                return t;
            case "box":
                var a = Add(origin, P(o["from"]));
                var b = Add(origin, P(o["to"]));
                var corners = new[] { a, Tuple.Create(b.Item1, a.Item2), b, Tuple.Create(a.Item1, b.Item2) };
                var boxLayer = layer ?? GetLayerByName(top ? "TopSilk" : "BottomSilk");
                Item first = null;
                for (int i = 0; i < 4; i++)
                {
                    var line = AddLine(master, "trace", boxLayer, corners[i], corners[(i + 1) % 4], L(o["width"], 0.15), name, net);
                    first = first ?? line;
                }
                return first;
            case "circle":
            {
                var item = NewItem(master, type, EngineObjectType.EngineObjectType_Circle, layer ?? GetLayerByName(master != null ? (top ? "TopSilk" : "BottomSilk") : "TopSilk"), name, net);
                item.Pos = Alloc(Add(origin, P(o["at"])).Item1, Add(origin, P(o["at"])).Item2);
                item.Diameter = L(o["diameter"]);
                item.Width = Alloc(item.Diameter / 2);
                item.W = L(o["width"], 0.1);
                item.Kernel = new CFKernel1DCircle(item.Handle, item.Pos, item.Width);
                item.Engine = new CFEngineCircle(item.Handle, item.Handle, (CFKernel1DCircle)item.Kernel);
                return Finish(item);
            }
            case "pad":
            {
                var item = NewItem(master, type, EngineObjectType.EngineObjectType_Pad, layer ?? GetLayerByName(top ? "Top" : "Bottom"), name, net);
                item.Pos = Alloc(Add(origin, P(o["at"])).Item1, Add(origin, P(o["at"])).Item2);
                item.Round = ((string)o["shape"] ?? "round") == "round";
                item.Diameter = L(o["diameter"], 1.6);
                item.W = item.Round ? item.Diameter : L(o["size"]?[0]);
                item.H = item.Round ? item.Diameter : L(o["size"]?[1]);
                item.Hole = L(o["hole"]);
                item.Layers = item.Hole > 0 ? Layers.Where(l => l.IsCopper).ToList() : new List<Layer> { item.Layer };
                item.Kernel = new CFKernel2DObject(item.Handle, item.Pos);
                var pad = new CFEnginePad(item.Handle, item.Handle, (CFKernel2DObject)item.Kernel);
                pad.BindPadFunctions(Func, (p, f) => Find(p).HoleItem?.Engine, Func, (p, f) => { var i = Find(p); return Math.Min(i.W, i.H); });
                item.Engine = pad;
                Finish(item);
                if (item.Hole > 0)
                    item.HoleItem = AddHole(master, item.At, item.Hole, name);
                return item;
            }
            case "hole":
                return AddHole(master, Add(origin, P(o["at"])), L(o["diameter"]), name);
            case "via":
            {
                var item = NewItem(master, type, EngineObjectType.EngineObjectType_Via, null, name, net);
                item.Pos = Alloc(Add(origin, P(o["at"])).Item1, Add(origin, P(o["at"])).Item2);
                item.Diameter = item.W = item.H = L(o["diameter"], 0.6);
                item.Hole = L(o["hole"], 0.3);
                item.Layers = o["layers"] is JArray ls ? ls.Select(l => GetLayerByName((string)l)).ToList() : Layers.Where(l => l.IsCopper).ToList();
                item.Kernel = new CFKernel2DObject(item.Handle, item.Pos);
                item.Engine = new CFEngineVia(item.Handle, item.Handle, (CFKernel2DObject)item.Kernel);
                Finish(item);
                foreach (var l in item.Layers)
                    AddObject(new JObject { ["type"] = "pad", ["name"] = name, ["layer"] = l.Name, ["net"] = (string)o["net"], ["at"] = o["at"], ["diameter"] = o["diameter"] ?? 0.6 }, item, origin);
                item.HoleItem = AddHole(item, item.At, item.Hole, name);
                // The via's pads are drilled by its hole.
                foreach (var pad in item.Children.Where(c => c.Type == "pad"))
                    pad.HoleItem = item.HoleItem;
                return item;
            }
            case "text":
            {
                var item = NewItem(master, type, EngineObjectType.EngineObjectType_Text, layer ?? GetLayerByName(top ? "TopSilk" : "BottomSilk"), name, net);
                item.Pos = Alloc(Add(origin, P(o["at"])).Item1, Add(origin, P(o["at"])).Item2);
                item.W = L(o["size"]?[0], 2);
                item.H = L(o["size"]?[1], 1);
                item.Text = (string)o["text"] ?? "";
                item.Kernel = new CFKernel2DObject(item.Handle, item.Pos);
                item.Engine = new CFEngineText(item.Handle, item.Handle, (CFKernel2DObject)item.Kernel);
                return Finish(item);
            }
            case "footprint":
            {
                var item = NewItem(master, type, EngineObjectType.EngineObjectType_Box, null, name, null);
                var at = Add(origin, P(o["at"]));
                item.Pos = Alloc(at.Item1, at.Item2);
                item.OnTop = ((string)o["side"] ?? "top") == "top";
                item.Kernel = new CFKernel2DObject(item.Handle, item.Pos);
                var fp = new CFEngineFootprintPCB(item.Handle, item.Handle, item.Kernel);
                fp.BindFootprintFunctions(Func, (p, f) => Live(Find(p).Children).Where(i => i.Type == "pad").Select(i => i.Engine).ToArray(),
                    Func, (p, f) => Find(p).OnTop,
                    Func, (p, f, silk) => Live(Find(p).Children).Where(i => i.Type != "pad" && i.Type != "hole" && (i.Layer?.Kind == "silk") == silk).Select(i => i.Engine).ToArray(),
                    Func, (p, f, point) => { var r = Find(p).At; point.X = r.Item1; point.Y = r.Item2; });
                item.Engine = fp;
                Finish(item);
                foreach (JObject c in o["pads"] ?? new JArray())
                {
                    c["type"] = c["type"] ?? "pad";
                    AddObject(c, item, at);
                }
                foreach (JObject c in o["objects"] ?? new JArray())
                    AddObject(c, item, at);
                return item;
            }
            default:
                throw new Exception("unknown object type " + type);
        }
    }

    Item NewItem(Item master, string type, EngineObjectType kind, Layer layer, string name, CFEngineNet net)
    {
        var item = new Item { Handle = NewHandle(), Type = type, Kind = kind, Layer = layer, Name = name, Net = net, Master = master };
        if (layer != null) item.Layers.Add(layer);
        return item;
    }

    Item Finish(Item item)
    {
        item.TypePtr = Marshal.AllocHGlobal(4);
        memory.Add(item.TypePtr);
        Marshal.WriteInt32(item.TypePtr, (int)item.Kind);
        item.Engine.SetType(item.TypePtr);
        item.Engine.master = item.Master?.Engine;
        item.Engine.BindCommonStubFunctions(getGroup);
        item.Engine.BindCommonFunctions(Func, getBoundRect, Func, getName, Func, getIntersecting, Func, getNet, Func, setNet, Func, getLayer);
        item.Kernel.BindFunctions(getEngineObject, getStartPoint);
        item.Master?.Children.Add(item);
        byHandle[item.Handle] = item;
        Items.Add(item);
        return item;
    }

    Item AddLine(Item master, string type, Layer layer, Tuple<double, double> from, Tuple<double, double> to, double width, string name, CFEngineNet net)
    {
        var item = NewItem(master, type, EngineObjectType.EngineObjectType_Trace, layer, name, net);
        item.Pos = Alloc(from.Item1, from.Item2);
        item.End = Alloc(to.Item1, to.Item2);
        item.Width = Alloc(width);
        var line = new CFKernel1DLine(item.Handle, item.Pos, item.End, item.Width);
        line.BindEndConnectPoint(getEndPoint);
        item.Kernel = line;
        var trace = new CFEngineTrace(item.Handle, item.Handle, line);
        trace.BindTraceFunctions(item.Handle, SetParam, p => { });
        item.Engine = trace;
        return Finish(item);
    }

    Item AddHole(Item master, Tuple<double, double> at, double diameter, string name)
    {
        var item = NewItem(master, "hole", EngineObjectType.EngineObjectType_Hole, null, name, null);
        item.Pos = Alloc(at.Item1, at.Item2);
        item.Diameter = item.W = item.H = diameter;
        item.Layers = Layers.Where(l => l.IsCopper).ToList();
        item.Kernel = new CFKernel2DObject(item.Handle, item.Pos);
        var hole = new CFEngineHole(item.Handle, item.Handle, (CFKernel2DObject)item.Kernel);
        hole.BindHoleFunctions(Func, (p, f) => Find(p).Diameter);
        item.Engine = hole;
        return Finish(item);
    }

    // ---- queries the callbacks answer ----

    public Item Find(IntPtr handle) => byHandle.TryGetValue(handle, out var i) ? i : throw new Exception("unknown object handle " + handle);

    public Item Find(string name, string type = null) => Items.First(i => !i.Deleted && i.Name == name && (type == null || i.Type == type));

    static IEnumerable<Item> Live(IEnumerable<Item> items) => items.Where(i => !i.Deleted);

    public CFEngineObject[] GetObjects(EngineObjectType kind)
    {
        if (kind == EngineObjectType.EngineObjectType_Footprint) kind = EngineObjectType.EngineObjectType_Box;
        var items = kind == EngineObjectType.EngineObjectType_BoardLayerOutline ? Live(Items).Where(i => i.Layer?.Kind == "board") : Live(Items).Where(i => i.Kind == kind);
        return items.Select(i => i.Engine).ToArray();
    }

    void SetNet(Item item, CFEngineNet net)
    {
        var old = item.Net;
        item.Net = net;
        undo.Add(() => item.Net = old);
        Log.Add("net " + Describe(item) + " " + NetName(net));
        // A via's pads carry its net.
        if (item.Type == "via")
            foreach (var pad in item.Children.Where(c => c.Type == "pad"))
                SetNet(pad, net);
    }

    void Delete(Item item)
    {
        if (item.Deleted) return;
        item.Deleted = true;
        undo.Add(() => item.Deleted = false);
        Log.Add("delete " + Describe(item));
        foreach (var c in item.Children.ToList())
            Delete(c);
    }

    public string Describe(Item i) => i.Type + (i.Name != "" ? " " + i.Name : "") + " #" + i.Handle.ToInt64().ToString("x");

    void SetParam(IntPtr p, double width, double x1, double y1, double x2, double y2, int flags)
    {
        var item = Find(p);
        var a = item.At;
        var b = item.To;
        var w = item.LineWidth;
        undo.Add(() => { Marshal.Copy(new[] { a.Item1, a.Item2 }, 0, item.Pos, 2); Marshal.Copy(new[] { b.Item1, b.Item2 }, 0, item.End, 2); Marshal.Copy(new[] { w }, 0, item.Width, 1); });
        bool moveA = (flags & (int)SetParamFlagEnumB.conn_A_1d) != 0, moveB = (flags & (int)SetParamFlagEnumB.conn_B_1d) != 0;
        // The flags name the end that moves; without either both ends take the new points.
        if (moveA || !moveB) Marshal.Copy(new[] { x1, y1 }, 0, item.Pos, 2);
        if (moveB || !moveA) Marshal.Copy(new[] { x2, y2 }, 0, item.End, 2);
        Marshal.Copy(new[] { width }, 0, item.Width, 1);
        Log.Add("set " + Describe(item) + " " + Fmt(item.At) + " " + Fmt(item.To) + ((flags & (int)SetParamFlagEnumB.state_virtual) != 0 ? " virtual" : ""));
    }

    public static string Fmt(Tuple<double, double> p) => "(" + native.to_mm(p.Item1).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + ", " + native.to_mm(p.Item2).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + ")";

    /// <summary>Objects that touch item on a common layer: not itself, its master, its own parts or a pad's own hole; footprints answer through their parts.</summary>
    public IEnumerable<Item> Intersecting(Item item)
    {
        return Live(Items).Where(o => o != item && o.Type != "footprint" && o != item.Master && o.Master != item && o != item.HoleItem && o.HoleItem != item
            && o.Layers.Intersect(item.Layers).Any() && Distance(item, o) <= 0);
    }

    // ---- connect points: one per layer and position, shared by the lines and pads there ----

    CFConnectPoint Point(Item item, bool end)
    {
        var pos = end ? item.To : item.At;
        var layer = item.Layer ?? item.Layers.FirstOrDefault();
        string key = (layer?.Name ?? "") + ":" + Math.Round(pos.Item1, 2) + ":" + Math.Round(pos.Item2, 2);
        if (!points.TryGetValue(key, out var cp))
        {
            var handle = NewHandle();
            var ptr = Alloc(pos.Item1, pos.Item2);
            cp = new CFConnectPoint(handle, ptr, handle);
            cp.BindFunctions(getConnectedPad, getConnectedLines);
            points[key] = cp;
            pointData[handle] = Tuple.Create(layer, ptr);
        }
        return cp;
    }

    static bool Same(Tuple<double, double> a, Tuple<double, double> b) => NumUtils.IsCoorEqual(a.Item1, b.Item1) && NumUtils.IsCoorEqual(a.Item2, b.Item2);

    public Item PadAt(IntPtr point)
    {
        var d = pointData[point];
        var pos = Read(d.Item2);
        return Live(Items).FirstOrDefault(i => i.Type == "pad" && i.Layers.Contains(d.Item1) && Same(i.At, pos));
    }

    public IEnumerable<Item> LinesAt(IntPtr point)
    {
        var d = pointData[point];
        var pos = Read(d.Item2);
        return Live(Items).Where(i => i.Type == "trace" && i.Layer == d.Item1 && (Same(i.At, pos) || Same(i.To, pos))).ToList();
    }

    // ---- shapes, bound rectangles and distances ----

    /// <summary>A part of a shape: segments widened by a radius, with a filled rectangle for rectangles.</summary>
    class Part
    {
        public List<double[]> Segs = new List<double[]>();
        public double R;
        public double[] Fill;
    }

    List<Part> Shape(Item i)
    {
        var parts = new List<Part>();
        var at = i.Type == "footprint" ? null : i.At;
        switch (i.Type)
        {
            case "trace":
                var b = i.To;
                parts.Add(new Part { Segs = { new[] { at.Item1, at.Item2, b.Item1, b.Item2 } }, R = i.LineWidth / 2 });
                break;
            case "circle":
                var ring = new Part { R = i.W / 2 };
                double r = i.Diameter / 2;
                for (int k = 0; k < 32; k++)
                {
                    double a0 = k * Math.PI / 16, a1 = (k + 1) * Math.PI / 16;
                    ring.Segs.Add(new[] { at.Item1 + r * Math.Cos(a0), at.Item2 + r * Math.Sin(a0), at.Item1 + r * Math.Cos(a1), at.Item2 + r * Math.Sin(a1) });
                }
                parts.Add(ring);
                break;
            case "footprint":
                foreach (var c in Live(i.Children))
                    parts.AddRange(Shape(c));
                break;
            default:
                if (i.Round && i.Type != "text")
                {
                    parts.Add(new Part { Segs = { new[] { at.Item1, at.Item2, at.Item1, at.Item2 } }, R = i.W / 2 });
                    break;
                }
                double l = at.Item1 - i.W / 2, t = at.Item2 - i.H / 2, rr = at.Item1 + i.W / 2, bb = at.Item2 + i.H / 2;
                parts.Add(new Part { Segs = { new[] { l, t, rr, t }, new[] { rr, t, rr, bb }, new[] { rr, bb, l, bb }, new[] { l, bb, l, t } }, Fill = new[] { l, t, rr, bb } });
                break;
        }
        return parts;
    }

    public FRECTD Bound(Item i)
    {
        var rect = new FRECTD(false);
        foreach (var part in Shape(i))
            foreach (var s in part.Segs)
            {
                var r = new FRECTD(true) { left = Math.Min(s[0], s[2]) - part.R, right = Math.Max(s[0], s[2]) + part.R, top = Math.Min(s[1], s[3]) - part.R, bottom = Math.Max(s[1], s[3]) + part.R };
                rect.UnionWith(r);
            }
        return rect;
    }

    /// <summary>Clearance between two objects: 0 or less when they touch or overlap. Texts count only while the measurer processes texts.</summary>
    public double Distance(Item a, Item b)
    {
        double best = double.MaxValue;
        foreach (var pa in Shape(a))
            foreach (var pb in Shape(b))
                best = Math.Min(best, PartDistance(pa, pb) - pa.R - pb.R);
        return best;
    }

    double MeasureDistance(Item a, Item b) => (!ProcessTexts && (a.Type == "text" || b.Type == "text")) ? double.MaxValue : Distance(a, b);

    static double PartDistance(Part a, Part b)
    {
        if (Inside(a.Fill, b) || Inside(b.Fill, a)) return 0;
        double best = double.MaxValue;
        foreach (var s in a.Segs)
            foreach (var t in b.Segs)
                best = Math.Min(best, SegDistance(s, t));
        return best;
    }

    static bool Inside(double[] fill, Part p) => fill != null && p.Segs.Any(s => s[0] >= fill[0] && s[0] <= fill[2] && s[1] >= fill[1] && s[1] <= fill[3]);

    static double SegDistance(double[] s, double[] t)
    {
        Tuple<double, double> P1 = Tuple.Create(s[0], s[1]), P2 = Tuple.Create(s[2], s[3]), Q1 = Tuple.Create(t[0], t[1]), Q2 = Tuple.Create(t[2], t[3]);
        if (Cross(P1, P2, Q1) * Cross(P1, P2, Q2) < 0 && Cross(Q1, Q2, P1) * Cross(Q1, Q2, P2) < 0) return 0;
        return new[] { GEOMCALC.GetDistanceToSegment(P1, Q1, Q2), GEOMCALC.GetDistanceToSegment(P2, Q1, Q2), GEOMCALC.GetDistanceToSegment(Q1, P1, P2), GEOMCALC.GetDistanceToSegment(Q2, P1, P2) }.Min();
    }

    static double Cross(Tuple<double, double> a, Tuple<double, double> b, Tuple<double, double> c) => (b.Item1 - a.Item1) * (c.Item2 - a.Item2) - (b.Item2 - a.Item2) * (c.Item1 - a.Item1);

    // ---- the design rule check and layout improver callbacks ----

    /// <summary>DesignRuleCheckAddErrorDelegate: records the error.</summary>
    public void AddError(IntPtr p, IntPtr p_errlog, string header, int error, IntPtr p_obj1, IntPtr p_obj2)
    {
        Errors.Add(Tuple.Create(header, error, p_obj1, p_obj2));
        Log.Add("error " + error + " " + Describe(Find(p_obj1)) + (p_obj2 != p_obj1 ? " / " + Describe(Find(p_obj2)) : "") + ": " + header);
    }

    public bool IsIllegalToSimplify(IntPtr p, IntPtr trace) => Find(trace).Locked;

    public bool IsAddedByRouter(IntPtr p, IntPtr obj) => Find(obj).Router;

    /// <summary>True when the object lies within maxDistance of the board outline.</summary>
    public bool IsLineCloseToBoardContour(IntPtr p, IntPtr obj, double maxDistance)
    {
        var item = Find(obj);
        return Live(Items).Any(o => o.Layer?.Kind == "board" && o != item && Distance(item, o) <= maxDistance);
    }

    /// <summary>A connect point is a key point when a pad (or, unless padsOnly, a via) sits there.</summary>
    public bool IsKeyPointOrPadConnected(IntPtr p, IntPtr point, bool padsOnly)
    {
        var pad = PadAt(point);
        if (pad == null) return false;
        return !padsOnly || pad.Master == null || pad.Master.Type != "via";
    }

    public void AddToInvolvedTraces(IntPtr p, IntPtr trace) => InvolvedTraces.Add(trace);

    public void DeleteTrace(IntPtr p, IntPtr trace) => Delete(Find(trace));

    public IntPtr GetUndoPos(IntPtr p) => new IntPtr(undo.Count + 1);

    public void UndoChanges(IntPtr p, IntPtr pos)
    {
        while (undo.Count >= (int)pos)
        {
            undo[undo.Count - 1]();
            undo.RemoveAt(undo.Count - 1);
        }
        Log.Add("undo");
    }

    /// <summary>
    /// True when the object comes closer than the clearance to copper on one of its layers that
    /// is not in the intersection group (the net) given, or touches an object without a net.
    /// </summary>
    public bool IsGapOrIntersecViolation(IntPtr p, IntPtr obj, IntPtr group)
    {
        var item = Find(obj);
        return Live(Items).Any(o => o != item && o.Type != "footprint" && o.Type != "hole" && o.Layers.Any(l => l.IsCopper && item.Layers.Contains(l))
            && (o.Net == null || o.Net.nthis != group) && Distance(item, o) < Clearance);
    }

    public void Dispose()
    {
        foreach (var p in memory) Marshal.FreeHGlobal(p);
        memory.Clear();
    }
}
