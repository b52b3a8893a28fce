/*
 * Holds load, meter-constant, demand, tariff, time-of-day, open-access and generation values for a
 * VEU figure as settable properties, with no logic of its own.
 */
namespace ZALDENIX.CALCULATION
{
    #region MemberClasses
    /// <summary>
    /// Every member is an auto-property with no initializer, so the numbers start at 0 and the two
    /// strings at null until a caller sets them.
    /// </summary>
    public class clsGetVEU
    {
        public double LoadHp { get; set; }
        public double Loadkw { get; set; }
        public double MeterConstant { get; set; }
        public double RecordedBMD { get; set; }
        public double iUnits { get; set; }
        public double VEU { get; set; }
        public double MCUnits { get; set; }
        public int TariffCode { get; set; }
        public string TariffCategory { get; set; }
        public int Mtr_Connected { get; set; }
        public int ClientCode { get; set; }
        public double dContractDemandKVA { get; set; }
        public int TODFlag { get; set; }
        public double dOpenAccessConsumed { get; set; }
        public string sReadingDate { get; set; }
        public int TwoMeterFlag { get; set; }
        public int LTHT_Flag { get; set; }
        public double dNetGeneration { get; set; }
        public double dNetGenerationKVAH { get; set; }
        public double dNetConsumption { get; set; }
    }
    #endregion
}
