/*
 * Holds assembly pricing and capacity settings as public fields with built-in defaults.
 * GoogleSheet.GetSettings overwrites each field from the sheet's assembly range, and the nested
 * objects group related values under one AssemblySettings.
 */
namespace RALTEVIO
{
    public class AssemblyComplexity
    {
        public double PartTypeCountWeight = 4.0;
        public double PartCountWeight = 0.5;
        public double PinCountWeight = 0.2;
        public double QuantityWeight = 0;
        public double Threshold = 200;
    }
	public class DormeNexAssemblySettings
	{
		public double UserSuppliedPartsCountThreshould = 25;
		public double ShippingToFabCost = 70.5;
		public double MinCostTurnKey = 30.01;
		public double MinCostCombo = 88.01;
		public double MinCostKitted = 88.01;
		public double MarkupFactor = 2;
		public double TypicalMfgDays = 12.0;
	}
    public class StockedPartsData
    {
        public double ComponentsCostMarkupFactor = 1.25;		
		public double ComponentsCostFudgeFactor = 1.10;
    }
    public class AssemblySettings
    {
        public double MinMfgDays = 4.0;
        public double MIN_PITCH_ICS_mm = 1.0;
        public double MIN_PITCH_2PINS_mm = 1.0;
        /// <summary>
        /// AssemblyEnabled and ForceRFQ become true when their sheet value is above zero.
        /// AssemblyAndPCBAreDoneBySameFab becomes true only when the in-house value is exactly 0.
        /// </summary>
        public bool AssemblyEnabled = true;
        public bool ForceRFQ = true;
        public double Markup = 2.0;
        public string AssemblyDisabledReasonText = "";
        public string AssemblyServicesNotice = "";
        public bool AssemblyAndPCBAreDoneBySameFab = true;
        /// <summary>
        /// The nested objects are created here so GetSettings can assign their fields directly.
        /// </summary>
        public AssemblyComplexity Complexity = new AssemblyComplexity();
        public DormeNexAssemblySettings DormeNex = new DormeNexAssemblySettings();
        public StockedPartsData Parts = new StockedPartsData();
    }
}
