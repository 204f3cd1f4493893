namespace RALTEVIO
{
    /// <summary>
    /// The "params" object of a JLCPCB quote's input JSON, as the quote reads it.
    /// </summary>
    public class PricingRequest
    {
        public dynamic InputParams;
    }

    /// <summary>
    /// The "params" object of a DormeNex quote's input JSON, as the quote reads it.
    /// </summary>
    public class PricingInput
    {
        public dynamic InputParams;
    }
}
