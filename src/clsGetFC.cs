/*
 * Carries an account's reading dates, tariff, load, billing-month, day-count and slab values for a
 * calculation as settable properties. It has no logic of its own, so every value is set and read
 * by other code.
 */
using PGSQL = ZALDENIX.PGSQL.DAL;
using Npgsql;

namespace ZALDENIX.CALCULATION
{
    public class clsGetFC
    {
        public string AccountId { get; set; }
        public string sReadingDate { get; set; }
        public string PrevReadingDate { get; set; }
        public int Daydiff { get; set; }
        public double BM { get; set; }
        public string sTariff { get; set; }
        public int TariffCode { get; set; }
        public string TariffDate { get; set; }
        public double FC { get; set; }
        public double FCUnitsSlab { get; set; }
        public double FCRateSlab { get; set; }
        public double FCSlabAmount { get; set; }
        public string FCUnitofMeasure { get; set; }
        public int Sequence { get; set; }
        public double dContractKVALoad { get; set; }
        public double dBMDCalcRate { get; set; }
        public double Units { get; set; }
        public double Load { get; set; }
        public double LoadinHP { get; set; }
        /// <summary>
        /// Starts at 0, as TempFC does; the other numeric properties also start at 0 and the
        /// strings at null until set.
        /// </summary>
        public int TODFlag { get; set; } = 0;
        public double RecordedBMD { get; set; }
        public double ActualLoadinHP { get; set; }
        public double TempFC { get; set; } = 0;
        public double TempLoadChangeFC { get; set; }
        public string TariffCategory { get; set; }
        public int ClientCode { get; set; }
        
        public int NoofConn { get; set; }

        public double LastFCRate { get; set; }

        public double DTCFailureBM { get; set; }

        public double Diss_Reconn_BM { get; set; }

        public int TotalFCDays { get; set; }

        public int TotalFCDaysInMonth { get; set; }

        public int TotalFCMonts { get; set; }

        public int Is_permanent_flag { get; set; }
    }
}
