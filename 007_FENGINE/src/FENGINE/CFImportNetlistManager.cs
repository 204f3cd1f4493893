/*
 * Assigns nets to every engine object of type Pin: it gathers all the engine's nets and hands
 * them, with a shared net-collecting function, to an assigner that is then run on each of those
 * objects in turn.
 */
using System;
using FGLOBAL;
using FKERNEL;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using DesignRuleChecks;

namespace FENGINE
{
    [Serializable]
    public partial class CFImportNetlistManager
    {
        internal nint nthis;
        internal CFEngine Engine;

        public void SetNetForVias()
        {
            CFEngineObject[] vias = m_Engine.GetObjects(EngineObjectType.Pin);
            CFEngineNet[] nets = m_Engine.GetNets();
            FSharpFunc<FSharpList<CFEngineNet>, FSharpFunc<CFEngineObjectBase, FSharpList<CFEngineNet>>> collectNets = ImportHelpers.NetCollector.Instance;
            FSharpFunc<CFEngineObject, Unit> assignNet = new ImportHelpers.NetForViaAssigner(nets, collectNets);
            ArrayModule.Iterate<CFEngineObject>(assignNet, vias);
        }
    }
}
