/*
 * Carries account, dates, loads and rates into CalcExcesEnergyAndDemand and receives EED and EEC.
 * The same type is also the element of lstEEDEECSlabDetails, where only EED and EEC are set.
 */
namespace ZALDENIX.CALCULATION
{
    public class clsGetEEDandEEC
    {
        public string AccountId { get; set; }

        public string sReadingDate { get; set; }

        public string PrevReadingDate { get; set; }

        public double LoadHp { get; set; }

        public double Loadkw { get; set; }

        public double MeterConstant { get; set; }

        public double RecordedBMD { get; set; }

        /// <summary>
        /// May be replaced during the period loop by the entry units plus MCUnits.
        /// </summary>
        public double iUnits { get; set; }

        public double VEU { get; set; }

        public double dContractKVALoad { get; set; }

        public int TariffCode { get; set; }

        /// <summary>
        /// A running total: each period's amount is added to the incoming value.
        /// </summary>
        public double EED { get; set; }

        public double EEC { get; set; }

        public double BM { get; set; }

        public double EC { get; set; }

        public double FCRate { get; set; }

        public double MCUnits { get; set; }

        public int ClientCode { get; set; }

        public int TODFlag { get; set; }

        public double LastECRate { get; set; }

        public string TariffCategory { get; set; }

        public int Mtr_Connected { get; set; }

        /// <summary>
        /// Scratch value for each period, reset to 0 once it has been added to EED.
        /// </summary>
        public double FinalEED { get; set; }

        public double FinalEEC { get; set; }

        public int TwoMeterFlag { get; set; }
    }
}
