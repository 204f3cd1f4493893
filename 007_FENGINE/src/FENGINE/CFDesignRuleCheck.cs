/*
 * Runs printed-circuit design rule checks over engine objects and reports each finding through the
 * native add_error callback, together with the native pointers of the check and of the two objects
 * involved. Overlap checks work on coarse grids: DivideScreen buckets objects into DivideX by
 * DivideY cells so that later checks only compare objects that share a cell.
 * PrepareForOverlapChecks fills the silk, pad and copper grids and the silk and text arrays, so it
 * must run before the outline, copper text and silk/pad overlap checks. GetHiddenLinesOnBoardLayer
 * builds its own board grid. CFImportNetlistManager assigns nets to vias with a helper fed every
 * net of the engine.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using FGLOBAL;
using FKERNEL;
using Footprints;
using DesignRuleChecks;

namespace FENGINE
{
    using Segment = Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>;
    using SegmentDistance = Tuple<Tuple<CFEngineObject, Tuple<double, double>, Tuple<double, double>>, double>;

    [Serializable]
    public partial class CFDesignRuleCheck
    {
        // Properties
        public CFEngine m_Engine => Engine;
        /// <summary>
        /// Same native pointer that AddError hands back as the first add_error argument.
        /// </summary>
        public IntPtr m_nthis => nthis;

        internal IntPtr nthis;
        /// <summary>
        /// Passed to add_error as its second argument on every reported error, next to nthis.
        /// </summary>
        internal IntPtr add_error_funcptr;
        internal DesignRuleCheckAddErrorDelegate add_error;
        internal CFEngine Engine;
        /// <summary>
        /// 0.01 mm converted to native units in the constructor.
        /// </summary>
        internal double DELTA;
        /// <summary>
        /// Starts at 0.0 and changes only through SetMinSilkLineWidth; it is the width threshold
        /// for the silk/pad overlap check.
        /// </summary>
        internal double MIN_SILK_LINE_WIDTH;
        /// <summary>
        /// Grid size used by every DivideScreen call here: 10 by 10 by default, so each grid has
        /// 100 cells.
        /// </summary>
        internal int DivideX;
        internal int DivideY;

        /// <summary>
        /// Each array is indexed by cell number and holds the objects whose temp bound rect touches
        /// that cell. An object can sit in several cells. m_BoardCells is rebuilt on each
        /// GetHiddenLinesOnBoardLayer call.
        /// </summary>
        internal FSharpList<CFEngineObject>[] m_SilkCells;
        internal FSharpList<CFEngineObject>[] m_PadCells;
        internal FSharpList<CFEngineObject>[] m_CopperCells;
        internal FSharpList<CFEngineObject>[] m_BoardCells;

        /// <summary>
        /// Filtered object arrays stored by PrepareForOverlapChecks and iterated by the silk/pad
        /// and copper text checks.
        /// </summary>
        internal CFEngineObject[] m_SilkObjects;
        internal CFEngineObject[] m_TextObjects;

        /// <summary>
        /// Taken from the engine's design verificator. IsOverlapped reads its distances, and
        /// CheckCopperTextOveralp toggles its text processing.
        /// </summary>
        internal CFKernelDistanceMeasurer DistanceMeasurer;

        /// <summary>
        /// this_ptr is the native check handed back to add_error together with add_error_func (the
        /// error log), as the Bind* methods of the engine objects keep their callbacks. Overlap
        /// distances come from the engine's design verificator.
        /// </summary>
        public CFDesignRuleCheck(IntPtr this_ptr, CFEngine engine, IntPtr add_error_func, DesignRuleCheckAddErrorDelegate add_error)
        {
            nthis = this_ptr;
            Engine = engine;
            add_error_funcptr = add_error_func;
            this.add_error = add_error;
            // DivideX and DivideY are set to 10 here, so the default grid is 10 by 10.
            DELTA = FGLOBAL.mm.to_native(0.01);
            MIN_SILK_LINE_WIDTH = 0.0;
            DivideX = 10;
            DivideY = 10;
            DistanceMeasurer = engine.DesignVerificator.KernelDistanceMeasurer;
        }

        public void get_RemoveAloneObjectsFarOutOfBoadOutline()
        {
        }

        /// <summary>
        /// The far-out list is computed in full before any deletion, so removing objects during the
        /// loop does not change which objects get deleted.
        /// </summary>
        public void DeleteBoardLayerObjectsFarOutOfOutline()
        {
            FSharpFunc<CFEngineObject, Unit> deleteObject = new DesignRuleHelpers.DeleteObjectFunc(this);
            var objectsFarOut = GetObjectFarOutOfOutline();
            foreach (var obj in objectsFarOut)
            {
                deleteObject.Invoke(obj);
            }
        }

        public bool AreThereBoardLayerObjectsFarOutOfOutline()
        {
            // Runs the whole far-out analysis and only tests whether the result has at least one
            // object.
            return !GetObjectFarOutOfOutline().IsEmpty;
        }

        public FSharpList<CFEngineObject> GetObjectFarOutOfOutline()
        {
            // coefficient goes to the distance split together with the smallest segment distance.
            // multiplier and minThreshold size the zoom range. maxAllowed goes to the outline
            // collector.
            double coefficient = 1.3;
            double minThreshold = FGLOBAL.inch.to_native(10.0);
            double multiplier = 2.0;
            double maxAllowed = FGLOBAL.inch.to_native(0.4);

            var outline = Engine.GetObjects(EngineObjectType.EngineObjectType_BoardLayerOutline);

            // Split the outline objects into segments with their end points and all other objects
            FSharpFunc<Tuple<FSharpList<Segment>, FSharpList<CFEngineObject>>, FSharpFunc<CFEngineObject, Tuple<FSharpList<Segment>, FSharpList<CFEngineObject>>>> collectSegments =
                new DesignRuleHelpers.SmallCircleFilter(maxAllowed);
            // Folds the board outline objects into a pair: Item1 is a list of segments with two
            // coordinate pairs each, and Item2 is the remaining objects.
            var collected = ArrayModule.Fold(collectSegments,
                new Tuple<FSharpList<Segment>, FSharpList<CFEngineObject>>(FSharpList<Segment>.Empty, FSharpList<CFEngineObject>.Empty),
                outline);
            var otherObjects = collected.Item2;
            var coordinatesList = collected.Item1;

            int count = coordinatesList.Length;
            // With fewer than two segments there is nothing to compare, so no object is reported.
            if (count < 2)
                return FSharpList<CFEngineObject>.Empty;

            // Measure every segment against the others
            FSharpTypeFunc segmentDistance = DesignRuleHelpers.NestedSpecializer.Instance;
            FSharpFunc<FSharpList<SegmentDistance>, FSharpFunc<Segment, FSharpList<SegmentDistance>>> measureSegment =
                new DesignRuleHelpers.AverageSegmentDistance(coordinatesList, count, segmentDistance);
            // Each segment is measured against the list of all segments, producing (segment,
            // distance) entries.
            var distancesUnsorted = ListModule.Fold(measureSegment, FSharpList<SegmentDistance>.Empty, coordinatesList);

            FSharpFunc<SegmentDistance, double> sortKey = DesignRuleHelpers.NegateDistance.Instance;
            // Sorting by the negated distance orders the entries from largest to smallest
            // distance, so the last entry has the smallest distance.
            var sortedDistances = ListModule.SortBy(sortKey, distancesUnsorted);
            int lastIndex = sortedDistances.Length - 1;
            // The smallest distance becomes the reference that the split compares the other
            // distances against, using coefficient 1.3.
            double thresholdDistance = sortedDistances[lastIndex].Item2;

            // Split the segments by their distance
            FSharpTypeFunc splitByDistance = new DesignRuleHelpers.RemoteFilterFactory(coefficient, thresholdDistance);
            var splitSegments = (FSharpFunc<Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>, FSharpFunc<SegmentDistance, Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>>>)
                ((FSharpTypeFunc)((FSharpTypeFunc)splitByDistance.Specialize<CFEngineObject>()).Specialize<Tuple<double, double>>()).Specialize<Tuple<double, double>>();
            // The fold starts with the non-segment objects already in the first list. Those
            // objects can therefore only end up among the outside candidates, and only segment
            // owners can be classed as inside.
            var result = ListModule.Fold(splitSegments,
                new Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>(otherObjects, FSharpList<CFEngineObject>.Empty),
                sortedDistances);

            var outsideObjects = result.Item1;
            var insideObjects = result.Item2;

            // Compute union rect of insideObjects
            var insideRect = insideObjects.Aggregate(new FRECTD(false), UnionRects);

            // The range is twice the inside rect's maxdim, but never less than 10 inch. For
            // example, a maxdim of 3 inch gives 6 inch, which is raised to 10 inch; a maxdim of 8
            // inch gives 16 inch.
            double zoomRange = Math.Max(insideRect.maxdim * multiplier, minThreshold);

            // Select far-out objects
            FSharpFunc<FSharpList<CFEngineObject>, FSharpFunc<CFEngineObject, FSharpList<CFEngineObject>>> selectFarObjects =
                new DesignRuleHelpers.FarSegmentFilter(insideRect, zoomRange);
            // Only objects from the outside list are tested against the inside rect and zoom
            // range, so inside objects are never returned.
            return ListModule.Fold(selectFarObjects, FSharpList<CFEngineObject>.Empty, outsideObjects);
        }

        public Tuple<CFEngineObject[], CFEngineObject[]> CheckNPTHHoleDiameters_DRC(CFEngineCircle[] holes, double min_hole_impossible_lt, double min_hole_for_free_gt)
        {
            // Limits arrive in millimetres and are converted to native units before the classifier
            // compares diameters.
            double downLimit = FGLOBAL.mm.to_native(min_hole_impossible_lt);
            double upLimit = FGLOBAL.mm.to_native(min_hole_for_free_gt);

            FSharpFunc<Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>, FSharpFunc<CFEngineCircle, Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>>> classifyHole =
                new DesignRuleHelpers.CircleHoleClassifier(this, downLimit, upLimit);

            // Each circle is folded into one of two lists or neither. The method returns the
            // fold's first and second lists, in that order, as arrays.
            var result = ArrayModule.Fold(classifyHole,
                new Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>(FSharpList<CFEngineObject>.Empty, FSharpList<CFEngineObject>.Empty),
                holes);

            return Tuple.Create(result.Item1.ToArray(), result.Item2.ToArray());
        }

        public Tuple<CFEngineObject[], CFEngineObject[]> CheckPTHHoleDiameters_DRC(CFEngineHole[] holes, double min_hole_impossible_lt, double min_hole_for_free_gt)
        {
            // Same two-list classification as the NPTH check, but with a classifier for
            // CFEngineHole objects.
            double downLimit = FGLOBAL.mm.to_native(min_hole_impossible_lt);
            double upLimit = FGLOBAL.mm.to_native(min_hole_for_free_gt);

            FSharpFunc<Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>, FSharpFunc<CFEngineHole, Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>>> classifyHole =
                new DesignRuleHelpers.HoleDiameterClassifier(this, downLimit, upLimit);

            var result = ArrayModule.Fold(classifyHole,
                new Tuple<FSharpList<CFEngineObject>, FSharpList<CFEngineObject>>(FSharpList<CFEngineObject>.Empty, FSharpList<CFEngineObject>.Empty),
                holes);

            return Tuple.Create(result.Item1.ToArray(), result.Item2.ToArray());
        }

        public void CheckObjectFarOutOfOutline(int nDRCCheckID)
        {
            var objectsFarOut = GetObjectFarOutOfOutline();

            // Every far-out object gets its own error, with the object passed as both members of
            // the pair.
            foreach (var obj in objectsFarOut)
            {
                string message = "It seems the object is far far out of the board outline. This may result in viewing problems like empty workspace, the zoom commands working incorrectly, etc.";
                AddError(nDRCCheckID, message, obj, obj);
            }
        }

        public void CheckSilkBoxOnAttrLayer(int nDRCCheckID)
        {
            string message = "The component footprint outline is on the attribute lyaer. The attribute layer lines will not be seen or used in the manufacture of your board. Please use the silk layer instead.";
            FSharpFunc<int, FSharpFunc<string, FSharpFunc<Tuple<CFEngineObject, CFEngineObject>, Unit>>> reportError = new DesignRuleHelpers.ErrorReporter2(this);
            // Fixes the check ID and message on the curried reporter, which leaves a function that
            // takes only the footprint pair to report.
            var addErrorFunc = FSharpFunc<int, string>.InvokeFast<FSharpFunc<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>, Unit>>(
                new DesignRuleHelpers.CheckIdAdapter(reportError), nDRCCheckID, message);

            var footprints = Engine.GetObjects(EngineObjectType.EngineObjectType_Box);

            FSharpFunc<CFEngineObject, bool> lineCheck = DesignRuleHelpers.LongTraceFilter.Instance;
            // Folds a footprint's objects into a (silkBox, silkAttribute) count pair, using
            // lineCheck to select the lines that are counted.
            FSharpFunc<Tuple<int, int>, FSharpFunc<CFEngineObject, Tuple<int, int>>> countLines = new DesignRuleHelpers.SilkBoxLineCounter(lineCheck);

            foreach (var fp in footprints)
            {
                var footprintPCB = (CFEngineFootprintPCB)fp;
                var padsCount = footprintPCB.GetPads.Length;

                // Footprints with zero or one pad are skipped.
                if (padsCount > 1)
                {
                    var (silkBox, silkAttribute) = ArrayModule.Fold(countLines, new Tuple<int, int>(0, 0), footprintPCB.GetObjects);

                    // Reports only when no silk-box line was counted but attribute lines were. For
                    // example, (0, 3) reports and (1, 3) does not.
                    if (silkBox == 0 && silkAttribute > 0)
                    {
                        addErrorFunc.Invoke(new Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>(footprintPCB, footprintPCB));
                    }
                }
            }
        }

        public void SetMinSilkLineWidth(double new_width)
        {
            MIN_SILK_LINE_WIDTH = new_width;
        }

        /// <summary>
        /// CalcBoundRect runs on every silk and pad object before the unions and DivideScreen read
        /// their bound rects.
        /// </summary>
        public void DivideScreenForSilkPadOverlapCheks(CFEngineObject[] silk_objects, CFEngineObject[] pad_objects)
        {
            var arrays = new[] { silk_objects, pad_objects };
            foreach (var array in arrays)
            {
                foreach (var obj in array)
                {
                    obj.CalcBoundRect();
                }
            }

            FSharpFunc<FRECTD, FSharpFunc<CFEngineObject, FRECTD>> unionBounds = DesignRuleHelpers.BoundRectUnion.Instance;
            var silkRect = ArrayModule.Fold(unionBounds, new FRECTD(false), silk_objects);
            var padRect = ArrayModule.Fold(unionBounds, new FRECTD(false), pad_objects);
            // Both grids are cut from this one union rect, so a cell number covers the same area
            // in m_SilkCells and in m_PadCells and the cells can be compared directly.
            var unionRect = padRect.UnionWith(silkRect);

            m_SilkCells = DivideScreen(DivideX, DivideY, silk_objects, unionRect);
            m_PadCells = DivideScreen(DivideX, DivideY, pad_objects, unionRect);
        }

        /// <summary>
        /// The copper grid is cut from the copper objects' own union rect, so its cell numbers do
        /// not line up with the silk/pad grid.
        /// </summary>
        public void DivideScreenForTextTraceOverlapCheks(CFEngineObject[] copper_objects)
        {
            foreach (var obj in copper_objects)
            {
                obj.CalcBoundRect();
            }

            FSharpFunc<FRECTD, FSharpFunc<CFEngineObject, FRECTD>> unionBounds = DesignRuleHelpers.BoundRectUnionCopy.Instance;
            var unionRect = ArrayModule.Fold(unionBounds, new FRECTD(false), copper_objects);
            m_CopperCells = DivideScreen(DivideX, DivideY, copper_objects, unionRect);
        }

        /// <summary>
        /// Splits all_bound_rect into num_x by num_y cells (row-major, row 0 at the top) and puts
        /// each object into every cell its temp bound rect touches; the object keeps its cell
        /// numbers in Cells.
        /// </summary>
        internal FSharpList<CFEngineObject>[] DivideScreen(int num_x, int num_y, CFEngineObject[] objects, FRECTD all_bound_rect)
        {
            // Cell size is the rect size divided by the cell count. For example, a width of 100
            // with num_x 10 gives cells 10 wide.
            double cellSizeX = all_bound_rect.width / num_x;
            double cellSizeY = all_bound_rect.height / num_y;
            FSharpFunc<Tuple<double, double>, int> getCellIndex = new DesignRuleHelpers.CellIndexer(num_y, num_x, all_bound_rect, cellSizeX, cellSizeY);
            FSharpFunc<FRECTD, FSharpList<int>> getRectCells = new DesignRuleHelpers.RectCellLister(num_x, getCellIndex);
            // The cell array is indexed by the cell numbers that getRectCells returns.
            var cells = SeqModule.ToArray(new DesignRuleHelpers.CellIndexSequence(num_y, num_x, null, 0, null));
            foreach (var obj in objects)
            {
                // Cells is overwritten on each call, so an object placed in more than one grid
                // keeps only the cell numbers of the last grid it was put in.
                obj.Cells = getRectCells.Invoke(obj.GetTempBoundRect);
                foreach (int cell in obj.Cells)
                {
                    // Prepends the object to each cell it touches. An object spanning several
                    // cells appears in each of them, so a check that walks cells can meet the same
                    // pair more than once.
                    cells[cell] = FSharpList<CFEngineObject>.Cons(obj, cells[cell]);
                }
            }
            return cells;
        }

        /// <summary>
        /// Call this before the footprint outline, silk/pad and copper text checks: it keeps the
        /// objects that have a kernel object (pads: those not of a via) and builds the cell grids.
        /// </summary>
        public void PrepareForOverlapChecks(CFEngineObject[] silk_objects, CFEngineObject[] copper_objects)
        {
            // Silk objects are filtered first and stored; the pad grid is built from copper pads
            // that pass the non-via filter.
            m_SilkObjects = SeqModule.ToArray(new DesignRuleHelpers.SilkObjectExistsSequence(silk_objects, null, 0, null));
            DivideScreenForSilkPadOverlapCheks(m_SilkObjects, SeqModule.ToArray(new DesignRuleHelpers.CopperPadNonViaSequence(copper_objects, null, 0, null)));
            // Texts and the text-or-trace grid are taken from the same copper_objects array.
            // CheckCopperTextOveralp iterates m_TextObjects against this grid.
            m_TextObjects = SeqModule.ToArray(new DesignRuleHelpers.CopperTextExistsSequence(copper_objects, null, 0, null));
            DivideScreenForTextTraceOverlapCheks(SeqModule.ToArray(new DesignRuleHelpers.TextOrTraceExistsSequence(copper_objects, null, 0, null)));
        }

        /// <summary>
        /// Board-layer traces lying fully under another trace, and zero-length traces; each once.
        /// Replaces m_BoardCells.
        /// </summary>
        public CFEngineObject[] GetHiddenLinesOnBoardLayer(CFEngineObject[] outline_objects)
        {
            // Bound rects are calculated before the union and DivideScreen read them.
            ArrayModule.Iterate(DesignRuleHelpers.BoundRectCalculator.Instance, outline_objects);
            var rect = ArrayModule.Fold(new DesignRuleHelpers.UnionRectsFunc(this), new FRECTD(false), outline_objects);
            var lines = SeqModule.ToArray(new DesignRuleHelpers.OutlineTraceSequence(outline_objects, null, 0, null));
            // The board grid must be ready before the hidden-line sequence runs, because its
            // helper is given this instance and runs after the grid is stored.
            m_BoardCells = DivideScreen(DivideX, DivideY, lines, rect);
            var hidden = new DesignRuleHelpers.ZeroLengthAndHiddenSequence(lines, new DesignRuleHelpers.CollectHiddenLinesFunc(this), null, null, 0, null);
            // Distinct removes repeats from the hidden and zero-length candidates, so each line is
            // returned once.
            return SeqModule.ToArray(new DesignRuleHelpers.HiddenLinesSequence(SeqModule.Distinct(hidden), null, 0, null));
        }

        public void CheckFootprintNamesForDupes_DRC(int nDRCCheckID)
        {
            string message = "The footprints share the same designator name.";
            var addError = new DesignRuleHelpers.NameReporterCurried(new DesignRuleHelpers.DrcErrorSink(this));
            // The curried reporter is applied to the check ID and then to the message, leaving a
            // function that takes only the data to report.
            var addDupeNamesError = addError.Invoke(nDRCCheckID).Invoke(message);

            var footprints = SeqModule.ToList(new DesignRuleHelpers.FootprintSequence(Engine.GetObjects(EngineObjectType.EngineObjectType_Box), null, 0, null));
            // The pair collector is run over the footprint list with an empty pair accumulator,
            // and each resulting pair is reported.
            var dupes = FSharpFunc<FSharpList<CFEngineFootprintPCB>, FSharpList<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>>>.InvokeFast(
                DesignRuleHelpers.DupePairCollector.Instance, footprints, FSharpList<Tuple<CFEngineFootprintPCB, CFEngineFootprintPCB>>.Empty);
            ListModule.Iterate(new DesignRuleHelpers.DupeNameErrorHandler(addDupeNamesError), dupes);
        }

        public void CheckFootprintsOrientation_DRC(int nDRCCheckID)
        {
            string message = "The orientation of the highlighted footprint differs from similar footprints. For assembly it is recommended to use uniform orientations.";
            var addError = new DesignRuleHelpers.DupeNameReporterCurried(new DesignRuleHelpers.DrcErrorSinkHandle(this));
            var addOrientationError = addError.Invoke(nDRCCheckID).Invoke(message);

            // Footprints of one type must be adjacent for the per-type majority, hence the sort.
            var orients = ListModule.SortBy(DesignRuleHelpers.FootprintTypeSelector.Instance,
                SeqModule.ToList(new DesignRuleHelpers.PolarFootprintSequence(Engine.GetObjects(EngineObjectType.EngineObjectType_Box), null, 0, null)));
            // Specialised to take sorted (type, optional orientation, footprint) triples and
            // return the footprints that are to be reported.
            var leaveNotUniformlyOriented = (FSharpFunc<FSharpList<Tuple<FootprintType, FSharpOption<double>, CFEngineFootprintPCB>>, FSharpList<CFEngineFootprintPCB>>)
                ((FSharpTypeFunc)DesignRuleHelpers.SpecializerFactory.Instance.Specialize<double>()).Specialize<CFEngineFootprintPCB>();
            // Each returned footprint is reported through the orientation adapter.
            ListModule.Iterate(new DesignRuleHelpers.SelfPairOrientationAdapter(addOrientationError), leaveNotUniformlyOriented.Invoke(orients));
        }

        /// <summary>
        /// Uses the silk cells built by PrepareForOverlapChecks: a footprint's silk object that
        /// overlaps a silk object of another footprint reports the footprint pair, each pair once.
        /// </summary>
        public void CheckFootprintsOutlinesOverlap_DRC(int nDRCCheckID)
        {
            string message = "Footprint outlines overlap. This may make assembly difficult or impractical.";
            FSharpTypeFunc undoublePairs = DesignRuleHelpers.PairListAppenderFactory.Instance;
            var footprintSilkLines = SeqModule.ToList(new DesignRuleHelpers.ExistingFootprintObjects(this, null, 0, null));
            var pairs = SeqModule.ToList(new DesignRuleHelpers.OverlappedFootprintPairs(new DesignRuleHelpers.OverlappingFootprintFinder(this, undoublePairs), footprintSilkLines, null, null, 0, null));
            // Folding the found pairs through the same appender used by the finder drops repeated
            // pairs, which cell overlap can otherwise produce, before reporting.
            var undoubled = ListModule.Fold((FSharpFunc<FSharpList<Tuple<CFEngineObject, CFEngineObject>>, FSharpFunc<Tuple<CFEngineObject, CFEngineObject>, FSharpList<Tuple<CFEngineObject, CFEngineObject>>>>)undoublePairs.Specialize<CFEngineObject>(),
                FSharpList<Tuple<CFEngineObject, CFEngineObject>>.Empty, pairs);
            ListModule.Iterate(new DesignRuleHelpers.ErrorReporter(this, nDRCCheckID, message), undoubled);
        }

        /// <summary>
        /// Uses the copper cells built by PrepareForOverlapChecks: each text paired with every
        /// copper trace it overlaps. Text processing is on only while this runs.
        /// </summary>
        public void CheckCopperTextOveralp(int nDRCCheckID)
        {
            string message = "Text on copper layer might create a short circuit. It's recommended to move the text to the silk layer.";
            // Text processing is switched on only around the text pairing and switched off after
            // reporting, so later distance queries run with it off.
            DistanceMeasurer.SetProcessTexts(1);
            var pairs = SeqModule.ToList(new DesignRuleHelpers.OverlappedTraceSequence(m_TextObjects, new DesignRuleHelpers.OverlappedTraceFinder(this), null, null, 0, null));
            ListModule.Iterate(new DesignRuleHelpers.ReportOverlapError(this, nDRCCheckID, message), pairs);
            DistanceMeasurer.SetProcessTexts(0);
        }

        /// <summary>
        /// Uses the silk and pad cells built by PrepareForOverlapChecks: silk traces at least
        /// MIN_SILK_LINE_WIDTH wide paired with every pad they overlap.
        /// </summary>
        public void CheckSilkOverlapPads_DRC(int nDRCCheckID)
        {
            string message = "Thick silk line overlaps pad. This may interfere with soldering.";
            // Silk objects pass the wide-trace filter before being paired with overlapping pads.
            var pairs = SeqModule.ToList(new DesignRuleHelpers.ThickTraceOverlapSequence(m_SilkObjects, new DesignRuleHelpers.WideSilkTraceFilter(this), new DesignRuleHelpers.SilkOverlapPairer(this), null, null, 0, null));
            ListModule.Iterate(new DesignRuleHelpers.ErrorTupleReporter(this, nDRCCheckID, message), pairs);
        }

        internal void AddError(int drc_check_id, string message, CFEngineObject objects_pair_0, CFEngineObject objects_pair_1)
        {
            // Passes the native pointers of both objects, so the receiving side identifies objects
            // by pointer.
            add_error(nthis, add_error_funcptr, message, drc_check_id, objects_pair_0.nthis, objects_pair_1.nthis);
        }

        internal bool IsOverlapped(CFEngineObject objA, CFEngineObject objB)
        {
            var dist = DistanceMeasurer.GetDistance(objA.GetKernelObject, objB.GetKernelObject);
            // Touching counts as overlapping: a distance of exactly 0 returns true, as does any
            // negative distance.
            return dist <= 0.0;
        }

        internal bool IsFirstLineFullyHiddenUnderSecond(CFEngineTrace line1, CFEngineTrace line2)
        {
            // Uses half the sum of both widths. For example, widths 0.2 and 0.4 give 0.3.
            var radius = (line1.line.width + line2.line.width) / 2.0;

            // line2 is passed as line A and line1 as line B, which matches asking whether line1 is
            // hidden under line2.
            return GEOMCALC.IsLineBHiddenUnderLineA(line2.line.position, line2.line.endd, line1.line.position, line1.line.endd, radius);
        }

        internal FRECTD UnionRects(FRECTD rect, CFEngineObject obj)
        {
            // Accumulator for Aggregate: grows the running rect by the object's temp bound rect.
            return rect.UnionWith(obj.GetTempBoundRect);
        }
    }

    [Serializable]
    public partial class CFImportNetlistManager
    {
        /// <summary>
        /// Native pointer given to the constructor; the engine supplies the vias and nets.
        /// </summary>
        internal IntPtr nthis;
        internal CFEngine Engine;

        public CFImportNetlistManager(IntPtr nthis, CFEngine engine)
        {
            this.nthis = nthis;
            Engine = engine;
        }

        public CFEngine m_Engine => Engine;

        public void SetNetForVias()
        {
            var engineObjects = m_Engine.GetObjects(EngineObjectType.EngineObjectType_Via);
            var netsArray = m_Engine.GetNets();
            // The net collector is a shared singleton; the assigner receives it together with
            // every net of the engine.
            FSharpFunc<FSharpList<CFEngineNet>, FSharpFunc<FGLOBAL.CFEngineObjectBase, FSharpList<CFEngineNet>>> selectNetFunc = NetHelpers.ConnectedNetCollector.Instance;

            FSharpFunc<CFEngineObject, Unit> action = new NetHelpers.ViaNetAssigner(netsArray, selectNetFunc);

            // The assigner is invoked once per via, with the same nets array each time.
            foreach (var obj in engineObjects)
            {
                action.Invoke(obj);
            }
        }
    }
}
