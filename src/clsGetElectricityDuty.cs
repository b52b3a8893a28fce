/*
 * Holds account, reading, consumption, tariff and duty fields in one object, with the reading
 * dates kept as strings.
 */
using System.Collections.Generic;

namespace ZALDENIX.CALCULATION
{
    public class clsGetElectricityDuty
    {
        public string AccountId { get; set; }

        public string PreveiousReadingDate { get; set; }

        /// <summary>
        /// Starts as an empty string, while the other string properties start as null.
        /// </summary>
        public string BulksupplyDetails { get; set; } = "";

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

        public double ElectricityDuty { get; set; }

        public double TempED { get; set; }

        public double TempTariffED { get; set; }

        public string EDDetails { get; set; }

        public string sTariff { get; set; }

        public double EDUnitsSlab { get; set; }

        public double EDRateSlab { get; set; }

        public double EDSlabAmount { get; set; }

        public int Sequence { get; set; }

        public double dTODMorningBillConsp { get; set; }

        public double dTODNormalBillConsp { get; set; }

        public double dTODOnBillConsp { get; set; }

        public double dTODOffBillConsp { get; set; }

        /// <summary>
        /// This and dSubMeterConsumption are decimal while the other quantities are double, so C#
        /// needs an explicit cast to combine them. Converting a NaN or infinite double to decimal
        /// throws OverflowException.
        /// </summary>
        public decimal dTotalWheeledEnergy { get; set; }

        public double OpenAccessUnits { get; set; }

        public double WheeledUnits { get; set; }

        public double dNetConsumptionSecondary { get; set; }

        public double dNetConsumption { get; set; }

        public decimal dSubMeterConsumption { get; set; }

        public double dNetGeneration { get; set; }

        public int GJ_is_eligible { get; set; }

        public string TariffCategory { get; set; }

        public int ClientCode { get; set; }

        public string EDUnitofMeasure { get; set; }

        public int TaxExcept { get; set; }

        public int Mtr_Connected { get; set; }

        public double LampWatt { get; set; }

        public double LoadFactor { get; set; }

        public double EDUnits { get; set; }

        public double EDLoad { get; set; }

        public string FeederType { get; set; }

        
        public double FinalUnits { get; set; }

        public double MainUnits { get; set; }

        public double TempMCConsump { get; set; }

        public double TempMCUnits { get; set; }

        public int MCUnitsFlag { get; set; }

        public int BPL_DLT_Flag { get; set; }

        public int LTHT_Flag { get; set; }

        public int TwoMeterFlag { get; set; }

        public int KW_KVAH_FLAG { get; set; }

        /// <summary>
        /// Both lists start empty, so they are null only if a caller assigns null through the
        /// setter. Assigning a list replaces the reference instead of copying its items.
        /// </summary>
        List<clsGetEC> _lstMeterDetails = new List<clsGetEC>();
        public List<clsGetEC> lstMeterDetails
        {
            get { return _lstMeterDetails; }
            set { _lstMeterDetails = value; }
        }

        /// <summary>
        /// The elements are of this same type, so an instance can carry others, each with its own
        /// two lists.
        /// </summary>
        List<clsGetElectricityDuty> _lstGJ_ECSlabDetailsTemp = new List<clsGetElectricityDuty>();
        public List<clsGetElectricityDuty> lstGJ_ECSlabDetailsTemp
        {
            get { return _lstGJ_ECSlabDetailsTemp; }
            set { _lstGJ_ECSlabDetailsTemp = value; }
        }
    }
}
