/*
 * Gives a via the net that most of its intersecting pads belong to. ViaNetAssigner clears the
 * usage counter of each net in its array, folds a collector over the via's intersecting objects to
 * count pads per net and list each counted net once, then folds MaxUsageNetFinder over that list
 * to pick the highest count. The counters on the nets are shared state, so clearing must precede
 * each collection.
 */
namespace Footprints;

using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using static Microsoft.FSharp.Collections.ListModule;
using FENGINE;
using FGLOBAL;
using FKERNEL;

static class NetHelpers
{
    /// <summary>
    /// Fold step over intersecting objects. Each object is cast to CFEngineObject (other types
    /// throw); a pad with a net bumps that net's usage counter, and the net is prepended only when
    /// its counter reaches 1, so each net appears once, newest first.
    /// </summary>
    [Serializable]
    internal sealed class ConnectedNetCollector : OptimizedClosures.FSharpFunc<FSharpList<FENGINE.CFEngineNet>, FGLOBAL.CFEngineObjectBase, FSharpList<FENGINE.CFEngineNet>>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal ConnectedNetCollector()
        {
        }


        public override FSharpList<FENGINE.CFEngineNet> Invoke(FSharpList<FENGINE.CFEngineNet> nets, FGLOBAL.CFEngineObjectBase obj)
        {
            FENGINE.CFEngineObject pad = (FENGINE.CFEngineObject)obj;
            if (pad.IsPad)
            {
                FSharpOption<FENGINE.CFEngineNet> padNet = pad.GetNet;
                if (padNet != null)
                {
                    FENGINE.CFEngineNet net = padNet.Value;
                    net.Inc_usage_counter();
                    if (net.Get_usage_counter == 1)
                    {
                        return FSharpList<FENGINE.CFEngineNet>.Cons(net, nets);
                    }
                    return nets;
                }
                return nets;
            }
            return nets;
        }

        /// <summary>
        /// Stateless, so one shared instance serves every fold.
        /// </summary>
        internal static readonly NetHelpers.ConnectedNetCollector Instance = new NetHelpers.ConnectedNetCollector();

    }


    /// <summary>
    /// Fold step keeping the net with the highest usage counter; the test is strict, so a tie keeps
    /// the earlier entry. Example: pads of X, Y, X give list [Y, X] with X=2, Y=1; seed (Y,0)
    /// becomes (Y,1) and then (X,2), so X wins. Pads of X, Y give [Y, X] at 1 each, and Y wins.
    /// </summary>
    [Serializable]
    internal sealed class MaxUsageNetFinder : OptimizedClosures.FSharpFunc<Tuple<FENGINE.CFEngineNet, int>, FENGINE.CFEngineNet, Tuple<FENGINE.CFEngineNet, int>>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal MaxUsageNetFinder()
        {
        }


        public override Tuple<FENGINE.CFEngineNet, int> Invoke(Tuple<FENGINE.CFEngineNet, int> best, FENGINE.CFEngineNet net)
        {
            FENGINE.CFEngineNet bestNet = best.Item1;
            int bestCount = best.Item2;
            if (net.Get_usage_counter > bestCount)
            {
                return new Tuple<FENGINE.CFEngineNet, int>(net, net.Get_usage_counter);
            }
            else
            {
                return new Tuple<FENGINE.CFEngineNet, int>(bestNet, bestCount);
            }
        }

        internal static readonly NetHelpers.MaxUsageNetFinder Instance = new NetHelpers.MaxUsageNetFinder();

    }


    [Serializable]
    internal sealed class ViaNetAssigner : FSharpFunc<FENGINE.CFEngineObject, Unit>
    {
        /// <summary>
        /// Nets whose usage counters are reset before a via is counted; a net not in this array
        /// keeps whatever count it already had.
        /// </summary>
        public FENGINE.CFEngineNet[] Nets = default;

        /// <summary>
        /// Curried fold step over intersecting objects that returns the nets counted so far.
        /// </summary>
        public FSharpFunc<FSharpList<FENGINE.CFEngineNet>, FSharpFunc<FGLOBAL.CFEngineObjectBase, FSharpList<FENGINE.CFEngineNet>>> CollectNets = default;

        [System.Diagnostics.DebuggerNonUserCode]
        internal ViaNetAssigner(FENGINE.CFEngineNet[] Nets, FSharpFunc<FSharpList<FENGINE.CFEngineNet>, FSharpFunc<FGLOBAL.CFEngineObjectBase, FSharpList<FENGINE.CFEngineNet>>> CollectNets)
        {
            this.Nets = Nets;
            this.CollectNets = CollectNets;
        }

        public override Unit Invoke(FENGINE.CFEngineObject via)
        {
            if (via.IsVia)
            {
                FENGINE.CFEngineNet[] netArray = Nets;
                if (netArray == null)
                {
                    throw new System.ArgumentNullException("array");
                }
                // Reset so that counts from an earlier via do not carry into this one.
                int index = 0;
                FENGINE.CFEngineNet net;
                for (; index < netArray.Length; index = index + 1)
                {
                    net = netArray[index];
                    net.Clear_usage_counter();
                }

                FSharpList<FENGINE.CFEngineNet> collectedNets = Microsoft.FSharp.Collections.ArrayModule.Fold<FGLOBAL.CFEngineObjectBase, FSharpList<FENGINE.CFEngineNet>>
                                                            (this.CollectNets,
                                                             FSharpList<FENGINE.CFEngineNet>.Empty,
                                                             via.GetIntersectingObjects);
                // An empty list means no intersecting pad had a net, and the via's net is left as
                // it was.
                if (!collectedNets.Equals(FSharpList<FENGINE.CFEngineNet>.Empty, LanguagePrimitives.GenericEqualityComparer))
                {
                    Tuple<FENGINE.CFEngineNet, int> mostUsed;
                    // Seeded with the list head at count 0; the head's own count of at least 1
                    // replaces the seed, and a later net wins only with a strictly higher count.
                    mostUsed = Microsoft.FSharp.Collections.ListModule.Fold<FENGINE.CFEngineNet,
                                                                          Tuple<FENGINE.CFEngineNet,
                                                                          int>>(NetHelpers.MaxUsageNetFinder.Instance,
                                                                                new Tuple<FENGINE.CFEngineNet, int>(collectedNets[0], 0),
                                                                                collectedNets);

                    FENGINE.CFEngineNet mostUsedNet = mostUsed.Item1;
                    via.SetNet(mostUsedNet);
                    return null;
                }
                return null;
            }
            return null;
        }
    }
}
