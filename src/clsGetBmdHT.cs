/*
 * Carries contract demand, tariff and BM into CalcBmdHT and receives RecordedBMD and BMDPenality
 * from it.
 */
namespace ZALDENIX.CALCULATION
{
    public class clsGetBmdHT
    {
        public double BM { get; set; }

        public int TariffCode { get; set; }

        public double RecordedBMD { get; set; }

        public double BMDPenality { get; set; }

        public double dContractMDKVA { get; set; }

        public int ClientCode { get; set; }
    }
}
