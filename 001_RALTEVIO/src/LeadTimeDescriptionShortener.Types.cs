/*
 * Holds shared types for an instant price-and-lead-time quote: readers for job parameters,
 * exceptions that report unsupported options or a pending remote job, a web client with a set
 * timeout, result records for priced combinations and orders, and a response cache keyed by input
 * text. DormeNexBoardData takes a dynamic board object and a parameter object and translates board
 * options into the string codes its maps hold. Allowed trace gaps, hole sizes and thicknesses come
 * from separated lists in Params. ResponseCache keeps a count of errors across calls to Add, which
 * sets how long error results are kept.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Net;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Net.Http;
using System.Net.Http.Headers;
namespace RALTEVIO
{
	public partial class LeadTimeDescriptionShortener
	{
		/// <summary>
		/// The entry is cast directly, so the stored value must already be a double; a missing key
		/// or another type fails here instead of yielding a default.
		/// </summary>
		private static double ReadConsolidation(ref PricingInput pricingInput)=>( (double)pricingInput.InputParams ["consolidation"] );
		private static string ReadJobId(ref PricingInput pricingInput)=>( (string)pricingInput.InputParams ["jobid"] );
		private static double ReadExtraDays(ref PricingInput pricingInput)=>( (double)pricingInput.InputParams ["ExtraDays"] );
		public class DormeNexIncompatException:System.Exception
		{
			public DormeNexIncompatException(string Reason) : base(Reason){}
		}
		public class DormeNexOptionNotAvailableException:System.Exception
		{
			public DormeNexOptionNotAvailableException(string Reason) : base(Reason){}
		}
		/// <summary>
		/// Signals that the remote calculation is not finished; job_id lets the caller ask for the
		/// result of the same job later.
		/// </summary>
		public class DormeNexPendingResultException:System.Exception
		{
			public string job_id;
			public DormeNexPendingResultException(string job_id) : base("Pending price calc result")
			{
				this.job_id=job_id;
			}
		}
		/// <summary>
		/// Timeout goes into both the request timeout and the read/write timeout, in milliseconds,
		/// so it must be set before any request. The cast to HttpWebRequest requires an http or
		/// https URI.
		/// </summary>
		private class DormeNexWebClient:WebClient
		{			
			public int Timeout { get; set; }	
			protected override WebRequest GetWebRequest(Uri uri)
			{
				WebRequest tempWebRequest = base.GetWebRequest(uri);
				tempWebRequest.Timeout = Timeout;
				((HttpWebRequest)tempWebRequest).ReadWriteTimeout = Timeout;
				return tempWebRequest;
			}
		}
		public class PriceTimeCombo
		{
			public double FabRawLeadTime=0;
			public double FabLeadTime=0;//Days
			public int ShipOptionID=0;
			public bool apifailure=false;
			public int Quantity 						= 0;
			public int QuantitySingleAdjusted 			= 0;
			public double FabCost						= 0;
			public double RawFabCost					= 0;
			public double DeclaredFabCost				= 0;
			public double BankFee 						= 0;//Bank Fee
			public double CustomsAddUp					= 0;
			public double ShipTotal						= 0;
			public double ShipTotalNonConsolidated		= 0;
			/// <summary>
			/// Starts at 1 while the other totals start at 0.
			/// </summary>
			public double ShipConsolidation				= 1;
			public double ShipDays						= 0;//Days
			public int 	  AccumulationDays				= 0;//Days
			public int    Prototype						= 0;
			public bool IsValid=true;
			public string Type="Normal";
			public string InvalidityReason="";
			public string Desc="";
		}
		public class DormeNexResult
		{
			public string Error="";
			public string Incompat="";
			public string WebJobID="";
			public bool PendingResult=false;
			public int UnavailableOption=0;
			public int AttemptsToConnect=0;
			public int Time_sec=0;
			public bool FromInternalCache=false;
			public List<PriceTimeCombo> Combos=new List<PriceTimeCombo>();
		}
		public class DormeNexOrderResult
		{
			public bool Success=false;
			public string Message="";
			public string Url="";
		}
		public class ResponseCache
		{
			public class CacheItem
			{
				public string InputData="";
				public DormeNexResult Result=null;
				public DateTime TTL=DateTime.Now;
			}
			public List<CacheItem> Cache=new List<CacheItem>();
			private int ErrorsCount=0;
			/// <summary>
			/// Error results live one minute for the first three in a row; from the fourth on they
			/// get 24 hours like successes. Trace: errors 1, 2 and 3 each get one minute, error 4
			/// gets 24 hours, and a success resets the count. Result and its Error must be
			/// non-null.
			/// </summary>
			private DateTime FigureOutTTL(CacheItem item)
			{
				DateTime ttl=DateTime.Now.AddHours(24);
				if (item.Result.Error.Trim()!="")
				{
					ErrorsCount++;
					if (ErrorsCount<4) ttl=DateTime.Now.AddMinutes(1);
				}
				else
				{
					ErrorsCount=0;
				}
			    return ttl;
			}
			public void DeleteOldItems() 
			{
			    var now=DateTime.Now;
				// Walking backwards keeps RemoveAt from shifting items that have not yet been
				// checked.
				for (int i=Cache.Count-1;i>=0;i--)
				{
					if (Cache[i].TTL<now) Cache.RemoveAt(i);
				}
			}
			/// <summary>
			/// TTL is not checked here and the first match wins, so DeleteOldItems should run first
			/// or expired results come back.
			/// </summary>
			public DormeNexResult Retrieve(string InputData)
			{
				foreach (var item in Cache)
				{
					if (item.InputData==InputData) return item.Result;
				}
				return null;
			}
			public void Add(string InputData, DormeNexResult Result)
			{
				// Empty input is never cached, so a lookup for "" always misses.
				if (InputData=="") return;
				CacheItem item=new CacheItem();
				item.InputData=InputData;
				item.Result=Result;
				item.TTL=FigureOutTTL(item);
				Cache.Add(item);
			}
		}

		public class CancelProcess : Exception
		{
			public CancelProcess() {}
			public CancelProcess(string message) : base(message) {}
			public CancelProcess(string message, System.Exception inner) : base(message, inner) {}
		}
		public partial class DormeNexBoardData
		{
			dynamic Board=null;
			IntValueMap SolderMaskColorMap=new IntValueMap();
			IntValueMap SilkColorMap=new IntValueMap();
			IntValueMap FinishMap=new IntValueMap();
			IntValueMap FinishThickMap=new IntValueMap();
			IntValueMap FingersMap=new IntValueMap();
			PossibleFloatValuesList PossibleMinTraceGap=new PossibleFloatValuesList();
			PossibleFloatValuesList PossibleMinHole=new PossibleFloatValuesList();
			PossibleFloatValuesList PossibleThicknesses=new PossibleFloatValuesList();
			public double DecreaseLeadTime_days=0;
			private string TranslateMaterial(int P2PMaterial)
			{
				switch (P2PMaterial)
				{
					case MATERIAL_TYPE_FR4: return "0";
					case MATERIAL_TYPE_ALUMINUM_idnum: return "Aluminum — 1.0W/(m*k)";
					case MATERIAL_TYPE_ALUMINUM_2W_idnum: return "Aluminum — 1.0W/(m*k)";
					case MATERIAL_TYPE_RO4003_idnum: return "RO4003";
					case MATERIAL_TYPE_RO4350_idnum: return "RO4350";
					case MATERIAL_TYPE_FLEX_idnum: return "18";
					default: throw new DormeNexIncompatException("@foruser: Instant quotation is not available for the material selected.");
				}
			}
			public DormeNexBoardData(dynamic DrasaVoBoardData, dynamic Params)
			{
				Board=DrasaVoBoardData;
				// Lists may mix separators: "4,5;6" gives 4, 5 and 6. An empty entry, as from a
				// trailing separator, makes the Parse calls below throw.
				char[] SplitChars={',',';'};
				SolderMaskColorMap.Add(SOLDER_MASK_COLOR_GREEN_idnum, DORMENEX_SOLDER_MASK_COLOR_GREEN);
				SolderMaskColorMap.Add(SOLDER_MASK_COLOR_BLACK_idnum, "1");
				SolderMaskColorMap.Add(SOLDER_MASK_COLOR_BLUE_idnum, "2");
				SolderMaskColorMap.Add(SOLDER_MASK_COLOR_RED_idnum, "3");
				SolderMaskColorMap.Add(SOLDER_MASK_COLOR_PURPLE_idnum, "4");
				SolderMaskColorMap.Add(SOLDER_MASK_COLOR_WHITE_idnum, "5");
				SolderMaskColorMap.Add(SOLDER_MASK_COLOR_YELLOW_idnum, "6");
				#region SilkColors//silk screen color
				SilkColorMap.Add(SILK_SCREEN_COLOR_WHITE_idnum, "0");
				SilkColorMap.Add(SILK_SCREEN_COLOR_BLACK_idnum, "2");
				#endregion
				FinishMap.Add(FINISH_HASL, "Tin-Lead HASL");
				FinishMap.Add(FINISH_HASL_ROHS, "ROHS HASL");
				FinishMap.Add(FINISH_ENIG_1, "ENIG");
				FinishMap.Add(FINISH_ENIG_2, "ENIG");
				FinishMap.Add(FINISH_ENIG_3, "ENIG");
				FinishMap.Add(FINISH_OSP, "OSP");
				FinishMap.Add(FINISH_IMMERSION_SILVER, "Immersion");
				FinishMap.Add(FINISH_NONE, "None");
				// Only the three ENIG finishes have a thickness code.
				FinishThickMap.Add(FINISH_ENIG_1, "1");
				FinishThickMap.Add(FINISH_ENIG_2, "2");
				FinishThickMap.Add(FINISH_ENIG_3, "3");
				FingersMap.Add(FINGERS_NONE, "None");
				FingersMap.Add(FINGERS_GOLD, "Flat");
				FingersMap.Add(FINGER_GOLD_BEVEL_30, "Bevel30");							
				FingersMap.Add(FINGER_GOLD_BEVEL_20, "Bevel20");							
				FingersMap.Add(FINGER_GOLD_BEVEL_45, "Bevel45");							
				string S;
				S=(string)Params["PossibleMinTraceGap"];
				// Trace gaps are whole numbers, parsed with the machine's culture, unlike the two
				// lists below.
				foreach (var V in S.Split(SplitChars)) PossibleMinTraceGap.Add(int.Parse(V));
				S=(string)Params["PossibleMinHole"];
				foreach (var V in S.Split(SplitChars)) PossibleMinHole.Add(double.Parse(V, CultureInfo.InvariantCulture));
				S=(string)Params["PossibleThicknesses"];
				foreach (var V in S.Split(SplitChars)) PossibleThicknesses.Add(double.Parse(V, CultureInfo.InvariantCulture));
				S=""; 
				// DecreaseLeadTime is optional; a failed lookup leaves an empty string, which
				// fails TryParse and gives 0.
				try
				{
					S=(string)Params["DecreaseLeadTime"];
				}
				catch
				{
					S="";
				}
				// Parsing takes a point as the decimal separator, whatever the machine's
				// settings.
				if (!double.TryParse(S, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out DecreaseLeadTime_days)) DecreaseLeadTime_days=0;
			}
			/// <summary>
			/// Board dimensions are converted, then printed with three decimals and a point
			/// separator, e.g. 2.5 inches becomes "2.500".
			/// </summary>
			public string getWidth_inch()=>( string.Format(CultureInfo.InvariantCulture, "{0:0.000}", FGLOBAL.native.to_inch((double)Board["width"])) );
			public string getLength_inch()=>( string.Format(CultureInfo.InvariantCulture, "{0:0.000}", FGLOBAL.native.to_inch((double)Board["length"])) );
			public string getLayers()=>( ((int)Board["layers"]).ToString() );
		}
	}
}
