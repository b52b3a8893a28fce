/*
 * Holds the inputs and the computed penalty for a power-factor penalty calculation: tariff, meter,
 * load, recorded power factor, reading date and client data.
 */
using System;

namespace ZALDENIX.CALCULATION
{
    public class clsGetPFPenality
    {
        public string sTariff { get; set; }
        public int TrivectorMeter { get; set; }
        /// <summary>
        /// AveragePF is a public field rather than a property, so code that only enumerates
        /// properties by reflection will not see it.
        /// </summary>
        public double AveragePF;
        public double iUnits { get; set; }
        public double RecordedPF { get; set; }
        public DateTime DateOfService { get; set; }
        public string sReadingDate { get; set; }
        public int TariffCode { get; set; }
        public double PFPenality { get; set; }
        public string TariffCategory { get; set; }
        public int ClientCode { get; set; }
        public string sCurMnthMeterStatus { get; set; }
        public double LoadHp { get; set; }
        public double Loadkw { get; set; }
        public double dContractKVALoad { get; set; }
        public int TODFlag { get; set; }
        public double RecordedBMD { get; set; }
    }
}
