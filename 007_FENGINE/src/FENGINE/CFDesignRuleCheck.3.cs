/*
 * Runs design rule checks over a board's engine objects and reports each finding through a native
 * callback. Overlap checks first bucket objects into a DivideX by DivideY grid of cells with
 * DivideScreen, so MyGetObjectsCoveredBy only compares objects that share a cell instead of every
 * pair. PrepareForOverlapChecks has to run before CheckSilkOverlapPads_DRC and
 * CheckCopperTextOveralp, because it fills m_SilkObjects, m_TextObjects, m_PadCells and
 * m_CopperCells, which those checks read. GetObjectFarOutOfOutline finds boundary objects lying
 * far from the main cluster by comparing mean centre distances. Every reported error goes through
 * AddError, which passes the instance handle, the callback pointer and both objects' handles to
 * add_error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Reflection;

namespace FENGINE
{
    [Serializable]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
	public partial class CFDesignRuleCheck
	{
        /// <summary>
        /// Handle passed as the first argument of every add_error call, so the receiver can tell
        /// which checker reported the error.
        /// </summary>
        internal IntPtr nthis;
        public IntPtr m_nthis 
        { 
            get { return nthis; }
        }

        /// <summary>
        /// Passed unchanged to add_error next to nthis on every reported error.
        /// </summary>
        internal IntPtr add_error_funcptr;

        /// <summary>
        /// Invoked by AddError for every finding. It must be assigned before any check reports,
        /// because invoking a null delegate throws NullReferenceException.
        /// </summary>
        internal DesignRuleCheckAddErrorDelegate add_error;

        internal CFEngine Engine;
        public CFEngine m_Engine
        {
            get { return Engine; }
        }

        internal double DELTA;
        /// <summary>
        /// Lower width limit for silk traces in CheckSilkOverlapPads_DRC. The test is width &gt;=
        /// limit, so at 0 every trace of non-negative width is checked. It is changed through
        /// SetMinSilkLineWidth.
        /// </summary>
        internal double MIN_SILK_LINE_WIDTH = 0;
        /// <summary>
        /// Column and row counts given to DivideScreen by every grid build. Each grid then has
        /// DivideX * DivideY cells.
        /// </summary>
        internal int DivideX;
        internal int DivideY;

        /// <summary>
        /// Each array is indexed by row * DivideX + col, and each list holds the objects whose rect
        /// touches that cell. DivideScreen returns an empty array when it is given no objects.
        /// </summary>
        internal FSharpList<CFEngineObject>[] m_SilkCells;
        internal FSharpList<CFEngineObject>[] m_PadCells;
        internal FSharpList<CFEngineObject>[] m_CopperCells;
        internal FSharpList<CFEngineObject>[] m_BoardCells;
        /// <summary>
        /// Filled by PrepareForOverlapChecks, keeping only objects whose kernel object exists.
        /// </summary>
        internal CFEngineObject[] m_SilkObjects;
        internal CFEngineObject[] m_TextObjects;

        /// <summary>
        /// Used by IsOverlapped for distances. CheckCopperTextOveralp switches its text processing
        /// on for the duration of its query.
        /// </summary>
        internal FKERNEL.CFKernelDistanceMeasurer DistanceMeasurer;

        /// <summary>
        /// Returns board-layer traces that lie fully under another trace. Bound rects are created
        /// first, ahead of the union and the cell bucketing that follow.
        /// </summary>
        public CFEngineObject[] GetHiddenLinesOnBoardLayer(CFEngineObject[] outline_objects)
        {
            foreach (CFEngineObject obj in outline_objects)
            {
                obj.CreateBoundRect();
            }
            // The grid spans the union of all outline objects, not only the traces, so every trace
            // falls inside it.
            FGLOBAL.FRECTD rect = outline_objects.Aggregate(new FGLOBAL.FRECTD(false), (fre, x) => UnionRects(fre, x));

            // Only traces are bucketed and tested. Other outline objects just widen the grid rect.
            var list = outline_objects.Where(x => x is CFEngineTrace).ToArray();
            m_BoardCells = DivideScreen(DivideX, DivideY, list, rect);

            // For each trace id, this yields the other traces sharing a cell with it that lie
            // fully hidden under id. Note the argument order: other is tested as the hidden line.
            Func<CFEngineObject, IEnumerable<CFEngineObject>> te = (id => MyGetObjectsCoveredBy(m_BoardCells, id)
                .Where(other => other != id && other is CFEngineTrace && IsFirstLineFullyHiddenUnderSecond((CFEngineTrace)other, (CFEngineTrace)id)));

            // One line can be hidden under several others and would be yielded once for each, so
            // Distinct keeps one copy.
            IEnumerable<CFEngineObject> x = list.SelectMany(te).Distinct();
            return x.ToArray();
        }

        public void get_RemoveAloneObjectsFarOutOfBoadOutline()
        {
        }

        /// <summary>
        /// The list is computed once before any deletion starts, so deletions do not change which
        /// objects get removed.
        /// </summary>
        public void DeleteBoardLayerObjectsFarOutOfOutline()
        {
            foreach (var obj in GetObjectFarOutOfOutline())
            {
                Engine.DeleteObject(obj);
            }
        }

        /// <summary>
        /// FSharpList equality is structural, so this returns true exactly when at least one far
        /// object was found.
        /// </summary>
        public bool AreThereBoardLayerObjectsFarOutOfOutline()
        {
            if (GetObjectFarOutOfOutline().Equals(FSharpList<CFEngineObject>.Empty)) return false;
            else return true;
        }

        /// <summary>
        /// Finds boundary objects far from the cluster that most boundary objects form. Each object
        /// is scored by its mean distance to all scored centres. Low scorers form the cluster, and
        /// a candidate is returned only if its centre lies farther outside the cluster's rect than
        /// max(2 * cluster size, 10 inch).
        /// </summary>
        public FSharpList<CFEngineObject> GetObjectFarOutOfOutline()
        {
            // nCoef is the score ratio separating cluster from candidates, minfar the lower bound
            // on the reporting distance, nSortCoef the multiplier on cluster size, and
            // minNotDistant the size below which circles are not scored.
            double nCoef = 1.3;
            double minfar = FGLOBAL.inch.to_native(10);
            double nSortCoef = 2;
            double minNotDistant = FGLOBAL.inch.to_native(0.4);

            FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>> centers = FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>>.Empty;
            FSharpList<CFEngineObject> otherobjects = FSharpList<CFEngineObject>.Empty;
            foreach (CFEngineObject obj in Engine.GetObjects(FGLOBAL.EngineObjectType.EngineObjectTypeBOUNDARY))
            {
                var r2 = obj.GetBoundRect;
                // Objects without a rect, and circles smaller than 0.4 inch, skip scoring and go
                // straight to the candidates. Small circles therefore never enlarge the cluster
                // rect.
                if (r2.isnull || (obj is CFEngineCircle && r2.maxdim < minNotDistant))
                {
                    otherobjects = FSharpList<CFEngineObject>.Cons(obj, otherobjects);
                }
                else
                {
                    centers = FSharpList<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>>.Cons(
                        new Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>(obj, new Tuple<double, double>(r2.centerx, r2.centery), new Tuple<double, double>(r2.width, r2.height)),
                        centers);
                }
            }

            int centerscount = Microsoft.FSharp.Collections.ListModule.Length(centers);
            // With fewer than two scored centres there is no cluster to compare against, so
            // nothing is reported.
            if (centerscount < 2) return FSharpList<CFEngineObject>.Empty;

            FSharpList<Tuple<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, double>> scoredcenters = FSharpList<Tuple<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, double>>.Empty;
            foreach (var cur in centers)
            {
                // The sum includes the object's zero distance to itself, and the total is divided
                // by the full count.
                double sumdist = 0;
                foreach (var other in centers)
                {
                    var dx = cur.Item2.Item1 - other.Item2.Item1;
                    var dy = cur.Item2.Item2 - other.Item2.Item2;
                    sumdist += Math.Sqrt(dx * dx + dy * dy);
                }
                scoredcenters = FSharpList<Tuple<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, double>>.Cons(
                    new Tuple<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, double>(cur, sumdist / centerscount),
                    scoredcenters);
            }

            // Sorted ascending, so the last entry has the largest mean distance.
            var sortedcenterslist = scoredcenters.OrderBy(pair => pair.Item2).ToList();

            int sortedlistlength = sortedcenterslist.Count;

            double maxscoredist = sortedcenterslist[sortedlistlength - 1].Item2;

            FSharpList<CFEngineObject> farcandidates = otherobjects;
            FSharpList<CFEngineObject> obj2r = FSharpList<CFEngineObject>.Empty;
            foreach (var xpair in sortedcenterslist)
            {
                // Example: centres at x = 0, 1, 10 give scores 11/3 = 3.67, 10/3 = 3.33 and 19/3 =
                // 6.33. Both 3.67 * 1.3 = 4.77 and 3.33 * 1.3 = 4.33 are below 6.33, so those two
                // form the cluster and the third becomes a candidate. The top scorer itself is
                // never below max / 1.3, so it always becomes a candidate.
                if ((xpair.Item2 * nCoef) < maxscoredist)
                {
                    obj2r = FSharpList<CFEngineObject>.Cons(xpair.Item1.Item1, obj2r);
                }
                else
                {
                    farcandidates = FSharpList<CFEngineObject>.Cons(xpair.Item1.Item1, farcandidates);
                }
            }

            // If every object became a candidate, none stands out from the others and there is no
            // cluster to measure from, so nothing is reported.
            if (obj2r.IsEmpty) return FSharpList<CFEngineObject>.Empty;

            // nextr is the union of the cluster rects.
            FGLOBAL.FRECTD nextr = obj2r.Aggregate(new FGLOBAL.FRECTD(false), (fre, x) => UnionRects(fre, x));

            // The cluster size is the longer side of the union rect, and small clusters still need
            // a gap of at least 10 inch.
            double offset_for_dist_comparison = Math.Max(nextr.maxdim * nSortCoef, minfar);
            FSharpList<CFEngineObject> obj3r = FSharpList<CFEngineObject>.Empty;
            foreach (CFEngineObject obj1 in farcandidates)
            {
                // Candidates without a rect, including the rect-less objects added earlier, are
                // never reported.
                FGLOBAL.FRECTD rr = obj1.GetBoundRect;
                if (rr.isnull)
                {
                    continue;
                }

                // Only one axis is measured: x is tested first, and y only when the centre lies
                // between left and right. Example: cluster rect left 0, right 100, bottom 0, top
                // 50, and centre (300, 400) gives 200, ignoring y.
                double disttofar = 0;
                double xxx = rr.centerx;
                if (xxx > nextr.right)
                {
                    disttofar = xxx - nextr.right;
                }
                else
                {
                    if (xxx < nextr.left)
                    {
                        disttofar = nextr.left - xxx;
                    }
                    else
                    {
                        double yyy = rr.centery;
                        if (yyy > nextr.top)
                        {
                            disttofar = yyy - nextr.top;
                        }
                        else
                        {
                            if (yyy < nextr.bottom)
                            {
                                disttofar = nextr.bottom - yyy;
                            }
                            else
                            {//INSIDE the result CHECK
                                continue;
                            }
                        }
                    }
                }

                // The comparison is strict, so a candidate exactly at the offset is not reported.
                if (disttofar > offset_for_dist_comparison)
                {//larger than the size of combined objects
                    obj3r = FSharpList<CFEngineObject>.Cons(obj1, obj3r);
                }
            }

            return obj3r;
        }



        /// <summary>
        /// Compares every pair of PCB footprints by name, which is O(n²). Three footprints with one
        /// name give three pairs (1-2, 1-3, 2-3), each reported as its own error. Objects that are
        /// not CFEngineFootprintPCB are dropped by OfType.
        /// </summary>
        public void CheckFootprintNamesForDupes_DRC(int nDRCCheckID)
        {
            string message = "The footprints share the same designator name.";
            Action<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>> funx = 
                (symPos => AddError(nDRCCheckID, message, symPos.Item1, symPos.Item2));

            var objects = Engine.GetObjects(FGLOBAL.EngineObjectType.EngineObjectTypeFOOTPRINT);
            if (objects.Length != 0)
            {
                var footprints = objects.OfType<CFEngineFootprintPCB>().ToList();
                var dupefootprintnamepairs = new List<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>>();
                for (int i = 0; i < footprints.Count; i++)
                {
                    for (int j = i + 1; j < footprints.Count; j++)
                    {
                        if (footprints[i].Name == footprints[j].Name)
                        {
                            dupefootprintnamepairs.Add(new Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>(footprints[i], footprints[j]));
                        }
                    }
                }
                foreach (var symPos in dupefootprintnamepairs)
                {
                    funx(symPos);
                }
            }
        }



        /// <summary>
        /// Splits PCB footprints into two classes: rotation in (-90, 90] is normal, anything else
        /// is rotated. Each footprint outside the larger class is reported on its own, paired with
        /// itself.
        /// </summary>
        public void CheckFootprintsOrientation_DRC(int nDRCCheckID)
        {
            string message = "The orientation of the highlighted footprint differs from similar footprints. For assembly it is recommended to use uniform orientations.";
            Action<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>> funx = 
                (symPos => AddError(nDRCCheckID, message, symPos.Item1, symPos.Item2));

            var objects = Engine.GetObjects(FGLOBAL.EngineObjectType.EngineObjectTypeFOOTPRINT);
            if (objects.Length != 0)
            {
                var orientswithall = objects.OfType<CFEngineFootprintPCB>()
                    .Select(x => new Tuple<FootprintType, FSharpOption<double>, CFEngineFootprintPCB>(
                        x.Rotation > -90 && x.Rotation <= 90 ? FootprintType.NormalRotation : FootprintType.Rotated180,
                        FSharpOption<double>.Some(Math.Abs(x.Rotation)),
                        x))
                    .OrderBy(a => a.Item1)
                    .ToList();

                // GroupBy keeps first-appearance order, which here follows the earlier sort by
                // type, and OrderByDescending is stable. On a tie, the class that sorts first
                // counts as the common one. The result is null only when there are no PCB
                // footprints.
                var largestgroup = orientswithall.GroupBy(a => a.Item1).OrderByDescending(g => g.Count()).FirstOrDefault();
                if (largestgroup != null)
                {
                    FootprintType commontype = largestgroup.Key;
                    var orientslist = orientswithall.Where(a => a.Item1 != commontype).Select(a => a.Item3).ToList();

                    foreach (var res in orientslist)
                    {
                        funx(new Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>(res, res));
                    }
                }
            }
        }


        /// <summary>
        /// Sorts non-plated holes into two arrays: diameter below the lower limit, and diameter
        /// above the upper limit. Holes in between are in neither. Limits are in mm and converted
        /// to native units. Example, limits 0.2 and 6: 0.1 goes first, 3 goes nowhere, 6.5 goes
        /// second. Cons builds each list in reverse input order.
        /// </summary>
        public Tuple<CFEngineObject[], CFEngineObject[]> CheckNPTHHoleDiameters_DRC(CFEngineCircle[] holes, double min_hole_impossible_lt, double min_hole_for_free_gt)
        {
            double min_impossible = FGLOBAL.mm.to_native(min_hole_impossible_lt);
            double min_for_free = FGLOBAL.mm.to_native(min_hole_for_free_gt);
            FSharpList<CFEngineObject> impossible_holes = FSharpList<CFEngineObject>.Empty;
            FSharpList<CFEngineObject> free_holes = FSharpList<CFEngineObject>.Empty;
            foreach (CFEngineCircle hole in holes)
            {
                if (hole.InnerDiameter < min_impossible)
                {
                    impossible_holes = FSharpList<CFEngineObject>.Cons(hole, impossible_holes);
                }
                else
                {
                    if (hole.InnerDiameter > min_for_free)
                    {
                        free_holes = FSharpList<CFEngineObject>.Cons(hole, free_holes);
                    }
                }
            }
            return new Tuple<CFEngineObject[], CFEngineObject[]>(Microsoft.FSharp.Collections.ListModule.ToArray(impossible_holes), Microsoft.FSharp.Collections.ListModule.ToArray(free_holes));
        }
        
        /// <summary>
        /// Same split as the non-plated check, applied to CFEngineHole objects.
        /// </summary>
        public Tuple<CFEngineObject[], CFEngineObject[]> CheckPTHHoleDiameters_DRC(CFEngineHole[] holes, double min_hole_impossible_lt, double min_hole_for_free_gt)
        {
            double min_impossible = FGLOBAL.mm.to_native(min_hole_impossible_lt);
            double min_for_free = FGLOBAL.mm.to_native(min_hole_for_free_gt);
            FSharpList<CFEngineObject> impossible_holes = FSharpList<CFEngineObject>.Empty;
            FSharpList<CFEngineObject> free_holes = FSharpList<CFEngineObject>.Empty;
            foreach (CFEngineHole hole in holes)
            {
                if (hole.InnerDiameter < min_impossible)
                {
                    impossible_holes = FSharpList<CFEngineObject>.Cons(hole, impossible_holes);
                }
                else
                {
                    if (hole.InnerDiameter > min_for_free)
                    {
                        free_holes = FSharpList<CFEngineObject>.Cons(hole, free_holes);
                    }
                }
            }

            return new Tuple<CFEngineObject[], CFEngineObject[]>(Microsoft.FSharp.Collections.ListModule.ToArray(impossible_holes), Microsoft.FSharp.Collections.ListModule.ToArray(free_holes));
        }


        /// <summary>
        /// Each far object is reported once, paired with itself.
        /// </summary>
        public void CheckObjectFarOutOfOutline(int nDRCCheckID)
        {
            foreach (var obj in GetObjectFarOutOfOutline())
            {
                AddError(nDRCCheckID, "It seems the object is far far out of the board outline. This may result in viewing problems like empty workspace, the zoom commands working incorrectly, etc.", obj, obj);
            }
        }

        /// <summary>
        /// Tests every pair of footprints that have kernel objects. Touching counts as overlap
        /// because IsOverlapped accepts distance &lt;= 0.
        /// </summary>
        public void CheckFootprintsOutlinesOverlap_DRC(int nDRCCheckID)
        {
            string message = "Footprint outlines overlap. This may make assembly difficult or impractical.";
            Action<Tuple<CFEngineObject, CFEngineObject>> funx = (symPos =>
                        AddError(nDRCCheckID, message,
                            symPos.Item1, symPos.Item2));

            var foot = Engine.GetObjects(FGLOBAL.EngineObjectType.EngineObjectTypeFOOTPRINT).Where(x => x.KernelObjectExists).ToList();
            var footprintscross = new List<Tuple<CFEngineObject, CFEngineObject>>();
            for (int i = 0; i < foot.Count; i++)
            {
                for (int j = i + 1; j < foot.Count; j++)
                {
                    if (IsOverlapped(foot[i], foot[j]))
                    {
                        footprintscross.Add(new Tuple<CFEngineObject, CFEngineObject>(foot[i], foot[j]));
                    }
                }
            }
            foreach (var symPos in footprintscross)
            {
                funx(symPos);
            }
        }


        /// <summary>
        /// Pairs each copper text with every trace that shares a grid cell with it, according to
        /// MyGetObjectsCoveredBy. Each (text, trace) pair is one error.
        /// </summary>
        public void CheckCopperTextOveralp(int nDRCCheckID)
        {
            string message = "Text on copper layer might create a short circuit. It's recommended to move the text to the silk layer.";
            Action<Tuple<CFEngineObject, CFEngineObject>> funx = (symPos =>
                        AddError(nDRCCheckID, message,
                            symPos.Item1, symPos.Item2));

            // Text processing on the measurer is switched on before the query runs and switched
            // back off after reporting.
            DistanceMeasurer.SetProcessTexts(1);
            // ToList forces the lazy query to run here, while text processing is still on. Texts
            // are bucketed too, so the trace filter stops texts from pairing with each other.
            var copper_textcross = m_TextObjects
                .SelectMany(x => MyGetObjectsCoveredBy(m_CopperCells, x)
                    .Where(y => y is CFEngineTrace)
                    .Select(y => new Tuple<CFEngineObject, CFEngineObject>(x, y)))
                .ToList();
            foreach (var symPos in copper_textcross)
            {
                funx(symPos);
            }

            DistanceMeasurer.SetProcessTexts(0);
        }

        /// <summary>
        /// Reports footprints with more than one pad whose silk boxes all lie on the attribute
        /// layer. A footprint with no silk boxes has both counts at zero and is not reported.
        /// </summary>
        public void CheckSilkBoxOnAttrLayer(int nDRCCheckID)
        {
            string message = "The component footprint outline is on the attribute lyaer. The attribute layer lines will not be seen or used in the manufacture of your board. Please use the silk layer instead.";
            Action<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>> funx = (symPos =>
                        AddError(nDRCCheckID, message,
                            symPos.Item1, symPos.Item2));

            CFEngineObject[] objects = Engine.GetObjects(FGLOBAL.EngineObjectType.EngineObjectTypeFOOTPRINT);
            foreach (CFEngineObject obj in objects)
            {
                // A direct cast, so any footprint-type object that is not a CFEngineFootprintPCB
                // throws InvalidCastException here.
                CFEngineFootprintPCB fcpcb = (CFEngineFootprintPCB)obj;
                if (fcpcb.GetPads.Length > 1)
                {
                    int regcount = 0;
                    int attrcount = 0;
                    foreach (CFEngineObject item in fcpcb.GetObjects)
                    {
                        if ((FGLOBAL.EngineObjectType)item.EngineObjectType == FGLOBAL.EngineObjectType.EngineObjectTypeSILKBOX)
                        {
                            FGLOBAL.SILKBOXD box = item.GetSilkBox;
                            if (box.layer == FGLOBAL.LayerFilter.LF_ATTR)
                            {
                                attrcount++;
                            }
                            else
                            {
                                regcount++;
                            }
                        }
                    }

                    if (regcount == 0 && attrcount > 0)
                    {
                        funx(new Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>(fcpcb, fcpcb));
                    }
                }
            }
        }


        /// <summary>
        /// Pairs each silk trace at least MIN_SILK_LINE_WIDTH wide with the pads it covers in the
        /// pad grid. Both must come from the grids built by PrepareForOverlapChecks.
        /// </summary>
        public void CheckSilkOverlapPads_DRC(int nDRCCheckID)
        {
            var objects = m_SilkObjects;

            Action<Tuple<CFEngineObject, CFEngineObject>> funx = (symPos =>
                AddError(nDRCCheckID, "Thick silk line overlaps pad. This may interfere with soldering.",
                    symPos.Item1, symPos.Item2));

            // m_PadCells is empty when no pads were given to DivideScreen. In that case nothing is
            // checked.
            if (m_PadCells.Length != 0)
            {
                var pairs = objects
                    .Where(x => x is CFEngineTrace && ((CFEngineTrace)x).line.width >= MIN_SILK_LINE_WIDTH)
                    .SelectMany(x => MyGetObjectsCoveredBy(m_PadCells, x)
                        .Select(pad => new Tuple<CFEngineObject, CFEngineObject>(x, pad)))
                    .ToList();
                foreach (var symPos in pairs)
                {
                    funx(symPos);
                }
            }
        }


        /// <summary>
        /// Takes effect on the next CheckSilkOverlapPads_DRC call.
        /// </summary>
        public void SetMinSilkLineWidth(double new_width) { MIN_SILK_LINE_WIDTH = new_width; }


        /// <summary>
        /// Builds the state the overlap checks need: kept silk objects, a silk grid and a pad grid
        /// over a shared rect, the copper texts, and a grid of copper texts and traces. Only
        /// objects with kernel objects are kept.
        /// </summary>
        public void PrepareForOverlapChecks(CFEngineObject[] silk_objects, CFEngineObject[] copper_objects)
        {
            m_SilkObjects = silk_objects.Where(x => x.KernelObjectExists).ToArray();

            DivideScreenForSilkPadOverlapCheks(m_SilkObjects, copper_objects
                .Where(x => x.KernelObjectExists && (FGLOBAL.EngineObjectType)x.EngineObjectType == FGLOBAL.EngineObjectType.EngineObjectTypePAD)
                .ToArray());


            m_TextObjects = copper_objects
                .Where(x => x.KernelObjectExists && (FGLOBAL.EngineObjectType)x.EngineObjectType == FGLOBAL.EngineObjectType.EngineObjectTypeTEXT)
                .ToArray();
            var text_and_trace_objects = copper_objects
                .Where(x => x.KernelObjectExists
                    && ((FGLOBAL.EngineObjectType)x.EngineObjectType == FGLOBAL.EngineObjectType.EngineObjectTypeTEXT
                        || (FGLOBAL.EngineObjectType)x.EngineObjectType == FGLOBAL.EngineObjectType.EngineObjectTypeTRACE))
                .ToArray();

            DivideScreenForTextTraceOverlapCheks(text_and_trace_objects);
        }


        /// <summary>
        /// Both grids are built over the union of silk and pad rects, so a given cell index covers
        /// the same area in each. A silk object's cell indexes can then be looked up directly in
        /// m_PadCells.
        /// </summary>
        public void DivideScreenForSilkPadOverlapCheks(CFEngineObject[] silk_objects, CFEngineObject[] pad_objects)
        {
            foreach (CFEngineObject[] array in new CFEngineObject[][] { silk_objects, pad_objects })
            {
                foreach (var engineObject in array)
                {
                    engineObject.CreateBoundRect();
                }
            }
            FGLOBAL.FRECTD silk_rect = silk_objects.Aggregate(new FGLOBAL.FRECTD(false), (fre, x) => fre.UnionWith(x.GetBoundRect));
            FGLOBAL.FRECTD rect = pad_objects.Aggregate(new FGLOBAL.FRECTD(false), (fre, x) => fre.UnionWith(x.GetBoundRect)).UnionWith(silk_rect);
            m_SilkCells = this.DivideScreen(DivideX, DivideY, silk_objects, rect);
            m_PadCells = this.DivideScreen(DivideX, DivideY, pad_objects, rect);
        }

        /// <summary>
        /// Builds m_CopperCells over the union of the rects of the given texts and traces.
        /// </summary>
        public void DivideScreenForTextTraceOverlapCheks(CFEngineObject[] copper_objects)
        {
            foreach (CFEngineObject engineObject in copper_objects)
            {
                engineObject.CreateBoundRect();
            }
            FGLOBAL.FRECTD rect = copper_objects.Aggregate(new FGLOBAL.FRECTD(false), (fre, x) => fre.UnionWith(x.GetBoundRect));
            m_CopperCells = this.DivideScreen(DivideX, DivideY, copper_objects, rect);
        }

        /// <summary>
        /// Puts each object into every grid cell its temp bound rect touches. Each call overwrites
        /// obj.Cells, so an object's Cells reflects the last grid it was placed in.
        /// </summary>
        internal FSharpList<CFEngineObject>[] DivideScreen(int num_x, int num_y, CFEngineObject[] objects, FGLOBAL.FRECTD all_bound_rect)
        {
            if (objects.Length == 0)
            {
                return new FSharpList<CFEngineObject>[] { };
            }

            // Example: rect left 0, bottom 0, width 100, height 50, with num_x 4 and num_y 2,
            // gives 25 by 25 cells.
            double cellwidth = all_bound_rect.width / num_x;
            double cellheight = all_bound_rect.height / num_y;
            Func<Tuple<double, double>, int> p = ((Tuple<double, double> xy) =>
            {
                // Coordinates are clamped into the grid, so points on or beyond the far edge land
                // in the last column or row. Example: (60, 30) gives col 2, row 1, index 6.
                int col = Math.Min(num_x - 1, Math.Max(0, (int)((xy.Item1 - all_bound_rect.left) / cellwidth)));
                int row = Math.Min(num_y - 1, Math.Max(0, (int)((xy.Item2 - all_bound_rect.bottom) / cellheight)));
                return row * num_x + col;
            });
            // Returns every cell in the block between the cells of the rect's bottom-left and
            // top-right corners. Example: (20, 10) to (60, 30) gives cells 0 and 6, so rows 0 to 1
            // and cols 0 to 2, six cells in all.
            Func<FGLOBAL.FRECTD, FSharpList<int>> cellsNearRect = (FGLOBAL.FRECTD r) =>
            {
                int first = p(new Tuple<double, double>(r.left, r.bottom));
                int last = p(new Tuple<double, double>(r.right, r.top));
                FSharpList<int> cells = FSharpList<int>.Empty;
                for (int row = first / num_x; row <= last / num_x; row++)
                {
                    for (int col = first % num_x; col <= last % num_x; col++)
                    {
                        cells = FSharpList<int>.Cons(row * num_x + col, cells);
                    }
                }
                return cells;
            };

            // All cells can start from the one shared empty list, because FSharpList is immutable
            // and Cons creates new lists.
            FSharpList<CFEngineObject>[] acells = Enumerable.Repeat(FSharpList<CFEngineObject>.Empty, num_y * num_x).ToArray();

            CFEngineObject[] obja = objects;
            for (int i = 0; i < obja.Length; i++)
            {
                CFEngineObject obj = obja[i];
                // Objects without a kernel object get no cells and stay out of every list.
                if (obj.KernelObjectExists)
                {
                    obj.Cells = cellsNearRect(obj.GetTempBoundRect);
                    // A rect whose right lies left of its left, or whose top lies below its
                    // bottom, yields no cells and makes this throw.
                    if (obj.Cells.Equals(FSharpList<int>.Empty, LanguagePrimitives.GenericEqualityComparer))
                    {
                        string mess = "Logic error: Object did not fall into a cell. Object must fall in at list one cell";
                        throw Operators.Failure(mess);
                    }
                    foreach (int num in obj.Cells)
                    {
                        acells[num] = FSharpList<CFEngineObject>.Cons(obj, acells[num]);
                    }
                }
            }
            return acells;
        }


        /// <summary>
        /// The first object's handle goes before the second's in the callback arguments.
        /// Single-object checks pass the same object twice.
        /// </summary>
        internal void AddError(int drc_check_id, string message, CFEngineObject objects_pair_0, CFEngineObject objects_pair_1)
        {
            var bg = new Tuple<CFEngineObject, CFEngineObject>(objects_pair_0, objects_pair_1);
            var img1 = bg.Item2;
            var img0 = bg.Item1;
            add_error(nthis, add_error_funcptr, message, drc_check_id, img0.nthis, img1.nthis);
        }



        internal bool IsOverlapped(CFEngineObject objA, CFEngineObject objB)
        {
            // A distance of zero or less, meaning touching or intersecting, counts as overlap.
            double distance = DistanceMeasurer.GetDistance(objA.GetKernelObject, objB.GetKernelObject);
            if (distance <= 0f) { return true; } else { return false; }
        }


        internal bool IsFirstLineFullyHiddenUnderSecond(CFEngineTrace line1, CFEngineTrace line2)
        {
            // line2 is passed as line A and line1 as line B, so this asks whether line1 lies under
            // line2. The tolerance is the mean width: widths 10 and 6 give 8.
            return FGLOBAL.GEOMCALC.IsLineBHiddenUnderLineA(
                ((FKERNEL.CFKernelObject)line2.line).position,
                ((FKERNEL.CFKernelObject)line2.line).endd,
                ((FKERNEL.CFKernelObject)line1.line).position,
                ((FKERNEL.CFKernelObject)line1.line).endd,
                (line1.line.width + line2.line.width) / 2);
        }


        internal FGLOBAL.FRECTD UnionRects(FGLOBAL.FRECTD rect, CFEngineObject obj)
        {
            // Uses the temp bound rect, the same rect DivideScreen uses to place objects in cells.
            FGLOBAL.FRECTD tempBoundRect = obj.GetTempBoundRect;
            return rect.UnionWith(tempBoundRect);
        }


    }
}
