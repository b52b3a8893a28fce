/*
 * Carries CalcBmd's inputs and results. Loads, meter data and flags go in; Load, LoadinHP,
 * RecordedBMD, BMDPenality and possibly TariffCode come back changed.
 */
namespace ZALDENIX.CALCULATION
{
    public class clsGetBmd
    {
        public double BM { get; set; }

        public int TariffCode { get; set; }

        public double LoadHp { get; set; }

        public double Loadkw { get; set; }

        public double connected_load { get; set; }

        public double Load { get; set; }

        public double MeterConstant { get; set; }

        /// <summary>
        /// Holds the unscaled reading on input, which CalcBmd multiplies by MeterConstant, and on
        /// output the BM-scaled amount or 0.
        /// </summary>
        public double RecordedBMD { get; set; }

        public int bi_dbtflg { get; set; }

        public int TrivectorMeter { get; set; }

        /// <summary>
        /// CalcBmd divides this by BM when testing the tariff 110 rule.
        /// </summary>
        public double iUnits { get; set; }

        public double LoadinHP { get; set; }

        public double BMDPenality { get; set; }

        public int ClientCode { get; set; }

        public double VEU { get; set; }

        public double EED { get; set; }

        public double EEC { get; set; }

        public double dContractDemandM { get; set; }
    }
}
