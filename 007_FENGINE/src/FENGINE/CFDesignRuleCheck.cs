using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using FGLOBAL;
using FKERNEL;
using Footprints;

namespace FENGINE
{
    using Segment = Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>;
    using SegmentDistance = Tuple<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, double>;

    [Serializable]
    public partial class CFDesignRuleCheck
    {
        // Properties
        public CFEngine m_Engine => Engine;
        public IntPtr m_nthis => nthis;

        internal IntPtr nthis;
        internal IntPtr add_error_funcptr;
        internal DesignRuleCheckAddErrorDelegate add_error;
        internal CFEngine Engine;
        internal double DELTA;
        internal double MIN_SILK_LINE_WIDTH;
        internal int DivideX;
        internal int DivideY;

        internal FSharpList<CFEngineObject>[] m_SilkCells;
        internal FSharpList<CFEngineObject>[] m_PadCells;
        internal FSharpList<CFEngineObject>[] m_CopperCells;
        internal FSharpList<CFEngineObject>[] m_BoardCells;

        internal CFEngineObject[] m_SilkObjects;
        internal CFEngineObject[] m_TextObjects;

        internal CFKernelDistanceMeasurer DistanceMeasurer;

        public void get_RemoveAloneObjectsFarOutOfBoadOutline()
        {
        }

        public void DeleteBoardLayerObjectsFarOutOfOutline()
        {
            FSharpFunc<CFEngineObject, Unit> deleteObject = new RuleCheckClosures.DeleteObjectClosure(this);
            var objectsFarOut = GetObjectFarOutOfOutline();
            // The list is computed before deletion starts, so removing objects does not change the
            // set being walked.
            foreach (var obj in objectsFarOut)
            {
                deleteObject.Invoke(obj);
            }
        }

        public bool AreThereBoardLayerObjectsFarOutOfOutline()
        {
            var objectsFarOut = GetObjectFarOutOfOutline();
            return !objectsFarOut.IsEmpty;
        }

        public FSharpList<CFEngineObject> GetObjectFarOutOfOutline()
        {
            // The lengths below are converted from inches to native units before any comparison.
            double coefficient = 1.3;
            double minThreshold = FGLOBAL.inch.to_native(10.0);
            double multiplier = 2.0;
            double maxAllowed = FGLOBAL.inch.to_native(0.4);

            var outline = Engine.GetObjects(EngineObjectType.EngineObjectType_BoardLayerOutline);

            // Split the outline objects into segments with their end points and all other objects
            FSharpFunc<Tuple<FSharpList<Segment>, FSharpList<CFEngineObject>>, FSharpFunc<CFEngineObject, Tuple<FSharpList<Segment>, FSharpList<CFEngineObject>>>> collectSegments =
                new RuleCheckClosures.SmallCircleSegmentCollector(maxAllowed);
            // The fold starts from two empty lists: segments accumulate in the first, and all
            // other outline objects in the second.
            var collected = ArrayModule.Fold(collectSegments,
                new Tuple<FSharpList<Segment>, FSharpList<CFEngineObject>>(FSharpList<Segment>.Empty, FSharpList<CFEngineObject>.Empty),
                outline);
            var otherObjects = collected.Item2;
            var coordinatesList = collected.Item1;

            int count = coordinatesList.Length;
            // With fewer than two segments there is nothing to measure a segment against, so
            // nothing is reported as far out.
            if (count < 2)
                return FSharpList<CFEngineObject>.Empty;

            // Measure every segment against the others
            FSharpTypeFunc identity = RuleCheckClosures.IdentityTypeFunc.Instance;
            FSharpFunc<FSharpList<SegmentDistance>, FSharpFunc<Segment, FSharpList<SegmentDistance>>> measureSegment =
                new RuleCheckClosures.SegmentAverager(coordinatesList, count, identity);
            var distancesUnsorted = ListModule.Fold(measureSegment, FSharpList<SegmentDistance>.Empty, coordinatesList);

            FSharpFunc<SegmentDistance, double> sortKey = RuleCheckClosures.NegateDistance.Instance;
            var sortedDistances = ListModule.SortBy(sortKey, distancesUnsorted);
            int lastIndex = sortedDistances.Length - 1;
            // SortBy runs on the negated distance, so the list is in descending order and its last
            // element holds the smallest distance; the count check above guarantees it is not
            // empty.
            var thresholdData = sortedDistances[lastIndex];
            double thresholdDistance = thresholdData.Item2;

            // Split the segments by their distance
            FSharpTypeFunc splitByDistance = new RuleCheckClosures.AverageDistanceFilterTypeFunc(coefficient, thresholdDistance);
            var splitSegments = (FSharpFunc<Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>, FSharpFunc<SegmentDistance, Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>>>)
                ((FSharpTypeFunc)((FSharpTypeFunc)splitByDistance.Specialize<CFEngineObject>()).Specialize<Tuple<double, double>>()).Specialize<Tuple<double, double>>();
            // The fold seeds the outside list with the non-segment outline objects, so they are
            // always candidates for the far-out filter and are never counted as inside.
            var result = ListModule.Fold(splitSegments,
                new Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>(otherObjects, FSharpList<CFEngineObject>.Empty),
                sortedDistances);

            var outsideObjects = result.Item1;
            var insideObjects = result.Item2;

            // Compute union rect of insideObjects
            var insideRect = insideObjects.Aggregate(new FRECTD(false), UnionRects);

            // The zoom range is twice the largest dimension of the inside rectangle, but never
            // under ten inches. For example, a board whose inside rect is 3 inches across gives
            // max(6, 10) = 10 inches, and one 8 inches across gives 16 inches.
            double zoomRange = Math.Max(insideRect.maxdim * multiplier, minThreshold);

            // Select far-out objects
            FSharpFunc<FSharpList<CFEngineObject>, FSharpFunc<CFEngineObject, FSharpList<CFEngineObject>>> selectFarObjects =
                new RuleCheckClosures.FarAwaySegmentFilter(insideRect, zoomRange);
            // Only outside objects beyond the zoom range measured from the inside rectangle end up
            // in the result.
            var resultFinal = ListModule.Fold(selectFarObjects, FSharpList<CFEngineObject>.Empty, outsideObjects);

            return resultFinal;
        }

        public Tuple<CFEngineObject[], CFEngineObject[]> CheckNPTHHoleDiameters_DRC(CFEngineCircle[] holes, double min_hole_impossible_lt, double min_hole_for_free_gt)
        {
            // The limits are given in millimetres and converted to native units here, so callers
            // pass values in mm.
            double downLimit = FGLOBAL.mm.to_native(min_hole_impossible_lt);
            double upLimit = FGLOBAL.mm.to_native(min_hole_for_free_gt);

            FSharpFunc<Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>, FSharpFunc<CFEngineCircle, Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>>> classifyHole =
                new RuleCheckClosures.HoleClassifier(this, downLimit, upLimit);

            var result = ArrayModule.Fold(classifyHole,
                new Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>(FSharpList<CFEngineObject>.Empty, FSharpList<CFEngineObject>.Empty),
                holes);

            // The first array holds the holes classified against the lower limit and the second
            // those against the upper limit.
            return Tuple.Create(result.Item1.ToArray(), result.Item2.ToArray());
        }

        public Tuple<CFEngineObject[], CFEngineObject[]> CheckPTHHoleDiameters_DRC(CFEngineHole[] holes, double min_hole_impossible_lt, double min_hole_for_free_gt)
        {
            double downLimit = FGLOBAL.mm.to_native(min_hole_impossible_lt);
            double upLimit = FGLOBAL.mm.to_native(min_hole_for_free_gt);

            FSharpFunc<Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>, FSharpFunc<CFEngineHole, Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>>> classifyHole =
                new RuleCheckClosures.HoleClassifierWithDiameter(this, downLimit, upLimit);

            var result = ArrayModule.Fold(classifyHole,
                new Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>(FSharpList<CFEngineObject>.Empty, FSharpList<CFEngineObject>.Empty),
                holes);

            return Tuple.Create(result.Item1.ToArray(), result.Item2.ToArray());
        }

        public void CheckObjectFarOutOfOutline(int nDRCCheckID)
        {
            var objectsFarOut = GetObjectFarOutOfOutline();

            var errorList = objectsFarOut;

            foreach (var obj in errorList)
            {
                string message = "It seems the object is far far out of the board outline. This may result in viewing problems like empty workspace, the zoom commands working incorrectly, etc.";
                AddError(nDRCCheckID, message, obj, obj);
            }
        }

        public void CheckSilkBoxOnAttrLayer(int nDRCCheckID)
        {
            string message = "The component footprint outline is on the attribute lyaer. The attribute layer lines will not be seen or used in the manufacture of your board. Please use the silk layer instead.";
            FSharpFunc<int, FSharpFunc<string, FSharpFunc<Tuple<CFEngineObject, CFEngineObject>, Unit>>> reportError = new RuleCheckClosures.DrcErrorReporter2(this);
            var addErrorFunc = FSharpFunc<int, string>.InvokeFast<FSharpFunc<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>, Unit>>(
                new RuleCheckClosures.FootprintPairCurriedClosure6(reportError), nDRCCheckID, message);

            var footprints = Engine.GetObjects(EngineObjectType.EngineObjectType_Box);

            FSharpFunc<CFEngineObject, bool> lineCheck = RuleCheckClosures.TraceMinLengthCheck.Instance;
            FSharpFunc<Tuple<int, int>, FSharpFunc<CFEngineObject, Tuple<int, int>>> countLines = new RuleCheckClosures.SilkBoxLineCounter(lineCheck);

            foreach (var fp in footprints)
            {
                var footprintPCB = (CFEngineFootprintPCB)fp;
                var padsCount = footprintPCB.GetPads.Length;

                // Footprints with zero or one pad are skipped.
                if (padsCount > 1)
                {
                    // The fold counts the qualifying lines as a pair of counts, both starting at
                    // zero.
                    var (silkBox, silkAttribute) = ArrayModule.Fold(countLines, new Tuple<int, int>(0, 0), footprintPCB.GetObjects);

                    // An error is raised only when the footprint has no box lines and at least one
                    // attribute line.
                    if (silkBox == 0 && silkAttribute > 0)
                    {
                        // The footprint is passed as both objects of the error pair because the
                        // error concerns a single object.
                        addErrorFunc.Invoke(new Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>(footprintPCB, footprintPCB));
                    }
                }
            }
        }

        public void SetMinSilkLineWidth(double new_width)
        {
            MIN_SILK_LINE_WIDTH = new_width;
        }

        public void DivideScreenForSilkPadOverlapCheks(CFEngineObject[] silk_objects, CFEngineObject[] pad_objects)
        {
            // Bounding rects are recalculated first, because the union folds below read the cached
            // temp bound rect.
            var arrays = new[] { silk_objects, pad_objects };
            foreach (var array in arrays)
            {
                foreach (var obj in array)
                {
                    obj.CalcBoundRect();
                }
            }

            FSharpFunc<FRECTD, FSharpFunc<CFEngineObject, FRECTD>> unionBounds = RuleCheckClosures.UnionWithTempBoundRectClosure.Instance;
            var silkRect = ArrayModule.Fold(unionBounds, new FRECTD(false), silk_objects);
            var padRect = ArrayModule.Fold(unionBounds, new FRECTD(false), pad_objects);
            // Both grids use the same union rectangle, so a silk cell and a pad cell with the same
            // index cover the same area.
            var unionRect = padRect.UnionWith(silkRect);

            // Both grids are split DivideX by DivideY, so those fields must be set before this
            // runs.
            m_SilkCells = DivideScreen(DivideX, DivideY, silk_objects, unionRect);
            m_PadCells = DivideScreen(DivideX, DivideY, pad_objects, unionRect);
        }

        public void DivideScreenForTextTraceOverlapCheks(CFEngineObject[] copper_objects)
        {
            foreach (var obj in copper_objects)
            {
                obj.CalcBoundRect();
            }

            FSharpFunc<FRECTD, FSharpFunc<CFEngineObject, FRECTD>> unionBounds = RuleCheckClosures.UnionWithTempBoundRectClosure2.Instance;
            var unionRect = ArrayModule.Fold(unionBounds, new FRECTD(false), copper_objects);
            m_CopperCells = DivideScreen(DivideX, DivideY, copper_objects, unionRect);
        }

        internal void AddError(int drc_check_id, string message, CFEngineObject objects_pair_0, CFEngineObject objects_pair_1)
        {
            var pair = Tuple.Create(objects_pair_0, objects_pair_1);

            // The native pointers of the pair are passed to the error callback, together with this
            // check's own handle.
            add_error(nthis, add_error_funcptr, message, drc_check_id, pair.Item1.nthis, pair.Item2.nthis);
        }

        internal bool IsOverlapped(CFEngineObject objA, CFEngineObject objB)
        {
            var dist = DistanceMeasurer.GetDistance(objA.GetKernelObject, objB.GetKernelObject);
            // A distance of zero or less, meaning touching or intersecting, counts as overlap.
            return dist <= 0.0;
        }

        internal bool IsFirstLineFullyHiddenUnderSecond(CFEngineTrace line1, CFEngineTrace line2)
        {
            // The sum of the half-widths of both lines is used as the tolerance for hiding.
            var radius = (line1.line.width + line2.line.width) / 2.0;

            // line2 is passed as line A and line1 as line B, so the check asks whether line1 lies
            // under line2.
            return GEOMCALC.IsLineBHiddenUnderLineA(line2.line.position, line2.line.endd, line1.line.position, line1.line.endd, radius);
        }

        internal FRECTD UnionRects(FRECTD rect, CFEngineObject obj)
        {
            return rect.UnionWith(obj.GetTempBoundRect);
        }
    }

    [Serializable]
    public partial class CFImportNetlistManager
    {
        internal IntPtr nthis;
        internal CFEngine Engine;

        public void SetNetForVias()
        {
            var engineObjects = m_Engine.GetObjects(EngineObjectType.EngineObjectType_Via);
            var netsArray = m_Engine.GetNets();
            FSharpFunc<FSharpList<CFEngineNet>, FSharpFunc<FGLOBAL.CFEngineObjectBase, FSharpList<CFEngineNet>>> selectNetFunc = NetHelpers.ConnectedNetCollector.Instance;

            // Every via gets the same net array and the same selector; the assigner picks the net
            // for each via.
            FSharpFunc<CFEngineObject, Unit> action = new NetHelpers.ViaNetAssigner(netsArray, selectNetFunc);

            foreach (var obj in engineObjects)
            {
                action.Invoke(obj);
            }
        }
    }
}
