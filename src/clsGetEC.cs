/*
 * Holds the data for one energy charge, EC, as settable properties and no methods. That data
 * covers inputs such as account, reading dates, BM, units, meter constant, tariff and open-access
 * or wheeled amounts, running and final results such as TempEC, EC and FinalEC, and the fields of
 * a single slab line. Two list properties hold further instances of the same type, so one object
 * can carry slab lines or meter entries as children.
 */
using ZALDENIX.PGSQL.DAL;
using Npgsql;
using System.Collections.Generic;

namespace ZALDENIX.CALCULATION
{
    public class clsGetEC
    {
        /// <summary>
        /// Starts as an empty string rather than null, so it can be appended to or compared without
        /// a null check.
        /// </summary>
        public string BulksupplyDetails { get; set; } = "";
        /// <summary>
        /// Starts as an empty list, so lines can be added without creating it first. Its items use
        /// only the slab fields of each child instance.
        /// </summary>
        public List<clsGetEC> lstGJ_ECSlabDetailsTemp { get; set; } = new List<clsGetEC>();
        public string AccountId { get; set; }

        public string sReadingDate { get; set; }
        public int Daydiff { get; set; }
        public double BM { get; set; }
        public string sCurMnthMeterStatus { get; set; }
        public double AverageUnits { get; set; }
        public double Units { get; set; }
        public double GJ_Units { get; set; }       
        public double MeterConstant { get; set; }
        public double MCUnits { get; set; }
        public int NoofConn { get; set; }
        public double AssessedUnits { get; set; }
        public double dOpenAccessConsumed { get; set; }
        public int TariffCode { get; set; }
        public string TariffDate { get; set; }

        public double EC { get; set; }
        public double TempEC { get; set; }
        public string ECDetails { get; set; }
        public string sTariff { get; set; }
        public double ECUnitsSlab { get; set; }
        public double ECRateSlab { get; set; }
        public double ECSlabAmount { get; set; }
        public int Sequence { get; set; }
        public double dTODMorningBillConsp { get; set; }
        public double dTODNormalBillConsp { get; set; }
        public double dTODOnBillConsp { get; set; }
        public double dTODOffBillConsp { get; set; }

        public double dTODMorningBillConspKWH { get; set; }
        public double dTODNormalBillConspKWH { get; set; }
        public double dTODOnBillConspKWH { get; set; }
        public double dTODOffBillConspKWH { get; set; }

        /// <summary>
        /// dTotalWheeledEnergy and dSubMeterConsumption are decimal while the other amounts are
        /// double, so any arithmetic that mixes them needs an explicit conversion.
        /// </summary>
        public decimal dTotalWheeledEnergy { get; set; }
        public double OpenAccessUnits { get; set; }
        public double WheeledUnits { get; set; }
        public double dNetConsumptionSecondary { get; set; }
        public double dNetConsumption { get; set; }
        public decimal dSubMeterConsumption { get; set; }
        public double dNetGeneration { get; set; }
        public double dNetGenerationKVAH { get; set; }
        public int GJ_is_eligible { get; set; }
        public string TariffCategory { get; set; }
        public int ClientCode { get; set; }
        public string PreveiousReadingDate { get; set; }
        public double RemainingUnits { get; set; }
        public string ECUnitofMeasure { get; set; }
        public int BPL_DLT_Flag { get; set; }
        public int BPL_DLT_Conversion { get; set; }
        public double BPL_Units { get; set; }
        public double VEU { get; set; }
        public double FinalEC { get; set; }
        public double FinalTariffEC { get; set; }
        public double LastECRate { get; set; }

        public int Mtr_Connected { get; set; }
        public double EECFinalRate { get; set; }
        public double MainUnits { get; set; }
        public double TempMCUnits { get; set; }
        public int MCUnitsFlag { get; set; }
        public double TempMCConsump { get; set; }
        public int LTHT_Flag { get; set; }
        public int KW_KVAH_FLAG { get; set; }
        public int TwoMeterFlag { get; set; }
        public int BPLmetered_flag { get; set; }
        public int Is_permanent_flag { get; set; }
        public int Is_Unmetered_flag { get; set; }

        /// <summary>
        /// Starts at zero.
        /// </summary>
        public int LoopCount { get; set; } = 0;
        /// <summary>
        /// Starts as an empty list of child instances, one per entry, so it can be filled without
        /// setup.
        /// </summary>
        public List<clsGetEC> lstMeterDetails { get; set; } = new List<clsGetEC>();

    }

}
