/*
 * Defines the PCB pricing settings, the promo code record, the miscellaneous service settings, and
 * the SSSettings root that groups them with AssemblySettings. GoogleSheet.GetSettings fills the
 * root from three sheet ranges, and UpdateSSOptionsFile serializes it to the options file.
 */
using System.Collections.Generic;

namespace RALTEVIO
{
    /// <summary>
    /// GetSettings adds an instance only for a code that is active, has a nonzero percent or value
    /// discount, and whose date range includes the day of loading.
    /// </summary>
    public class PROMOCODE
    {
        public string     Promocode = "";
        public string     UserEmail = "";
        public double     DiscountPercent = 0.0;
        public double     DiscountValue = 0.0;
        public double     MaxDiscount = 0.0;
        public double     MinJobCost = 0.0;
        public int        MinJobQuantity = 0;
    }
    public class PCBSettings
    {
        public double       OldPriceWeight = 0.0;
        public double       GeneralBaseMarkup = 2.0;
        public double       DormeNexNormalMarkup = 3;
        public double       DormeNexExpressMarkup = 3.3;
        public double       DormeNexExtraDaysToAddToLeadTime = 3;    
        public double       JLCPCBExtraDaysToAddToLeadTime = 3;		
		public double       DormeNexExpeditedOption = 0;    
        public double       DormeNexPrototypeMarkup = 3;
		public double       Fab1Consolidation = 1.0;
        /// <summary>
        /// These two keep their defaults unless the PrototypeEnabled value read from the sheet is
        /// above zero.
        /// </summary>
        public double       PrototypeMaxDimension_in = 4;
        public double       PrototypeMaxQuantity = 3;
        public double       PrototypeEnabled = 0;
		public List<PROMOCODE> Promocodes = new List<PROMOCODE>();
    }

    public class MiscSettings
    {
        public bool   AllowUpdate = true;
        public string apiURLAlternative = "http://pricing-alt.example:8086/price/dormenex2/pcb/";
        public string apiURL = "http://pricing.example:8086/price/dormenex2/pcb/";
        public string JLCPCBAPIURL = "http://pricing.example:8086/price/jlcpcb/pcb/";
        public string GenericStartupMessage = "";
    }

    /// <summary>
    /// Assembly, Pcb and Misc are filled from the assembly, PCB and misc ranges. When Allow Update
    /// is 0, only Misc.AllowUpdate is set.
    /// </summary>
    public class SSSettings
    {
        public AssemblySettings Assembly = new AssemblySettings();
        public PCBSettings Pcb = new PCBSettings();
        public MiscSettings Misc = new MiscSettings();
    }
}
