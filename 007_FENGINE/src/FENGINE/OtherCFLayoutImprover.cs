namespace FENGINE;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using static Microsoft.FSharp.Collections.ListModule;

using FGLOBAL;
using FKERNEL;
using static FGLOBAL.GEOMUTILS;
using static FGLOBAL.GEOMCALC;
using static FGLOBAL.GEOMCALCMISC;
using static FGLOBAL.NumUtils;
using static FGLOBAL.NUMTRANS;
