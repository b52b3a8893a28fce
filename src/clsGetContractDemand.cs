/*
 * Holds the data for one account's billing period: reading dates, tariff, the BM multiplier,
 * loads, the fields of a fixed-charge slab line, and running totals. It has no behavior, so every
 * rule on these values lives in the code that fills and reads them.
 */
using System;
using Npgsql;
using ZALDENIX.PGSQL.DAL;

namespace ZALDENIX.CALCULATION
{
    public class clsGetContractDemand
    {
        public string AccountId { get; set; }
        public string PrevReadingDate { get; set; }
        public string sReadingDate { get; set; }
        public Int32 Daydiff { get; set; }
        public double BM { get; set; }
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
        public double LastFCRate { get; set; }
        public double DTCFailureBM { get; set; }
        public double Diss_Reconn_BM { get; set; }
        public int TotalFCDays { get; set; }
        public int TotalFCDaysInMonth { get; set; }
        public int TotalFCMonts { get; set; }
        public int ClientCode { get; set; }
        public double Load { get; set; }
        public int LoadTariffFlag { get; set; }
        /// <summary>
        /// Same names as the per-segment charge and the running total across segments that GetFC
        /// keeps on its record.
        /// </summary>
        public double TempFC { get; set; }
        public double TempLoadChangeFC { get; set; }
    }
}
