/*
 * Prices time-of-day consumption by fetching the four time-of-day rates from the sp_gettodcharges
 * procedure and multiplying each by the matching billed consumption. CaluclateTOD stores the
 * rates, the four amounts and their sum TODCharges on the clsGetTOD object it was given and
 * returns the same wrapper.
 */
using ZALDENIX.PGSQL.DAL;
using Npgsql;
using System;
using System.Configuration;
using System.Data;

namespace ZALDENIX.CALCULATION
{

    #region MemberClasses
    public class clsGetTOD
    {
        public double TODMorningPeakAmount { get; set; }
        public double TODONPeakAmount { get; set; }
        public double TODOffPeakAmount { get; set; }
        public double TODNormalPeakAmount { get; set; }
        public double TODMorningPeakRate { get; set; }
        public double TODONPeakRate { get; set; }
        public double TODOffPeakRate { get; set; }
        public double TODNormalPeakRate { get; set; }
        public double dTODMorningBillConsp { get; set; }
        public double dTODNormalBillConsp { get; set; }
        public double dTODOnBillConsp { get; set; }
        public double dTODOffBillConsp { get; set; }
        public double TODCharges { get; set; }
        public int ClientCode { get; set; }
        public int TariffCode { get; set; }
    }
    public class GetTOD
    {
        public clsGetTOD objclsGetTOD;
        public GetTOD CaluclateTOD(GetTOD objGetTOD)
        {
            // The instance field is pointed at the argument's object before any work, so this
            // instance and the returned wrapper share it.
            objclsGetTOD = objGetTOD.objclsGetTOD;
            try
            {
                DataTable dtTODCharges = GetTODCalcCharges(objclsGetTOD.ClientCode, objclsGetTOD.TariffCode);

                // Every row overwrites all rates and amounts, so the last row returned decides
                // them; with no rows every field keeps its incoming value.
                foreach (DataRow dr in dtTODCharges.Rows)
                {
                    objclsGetTOD.TODMorningPeakRate = Convert.ToDouble(dr["tod_mrng_peak"]);
                    objclsGetTOD.TODNormalPeakRate = Convert.ToDouble(dr["tod_normal"]);
                    objclsGetTOD.TODOffPeakRate = Convert.ToDouble(dr["tod_off_peak"]);
                    objclsGetTOD.TODONPeakRate = Convert.ToDouble(dr["tod_on_peak"]);

                    // Each amount pairs one rate with one consumption. Morning, normal, off-peak
                    // and on-peak rates of 5, 6, 4 and 7 on 10, 20, 30 and 40 units give amounts
                    // of 50, 120, 120 and 280, and a TODCharges of 570.
                    objclsGetTOD.TODMorningPeakAmount = objclsGetTOD.TODMorningPeakRate * objclsGetTOD.dTODMorningBillConsp;
                    objclsGetTOD.TODONPeakAmount = objclsGetTOD.TODONPeakRate * objclsGetTOD.dTODOnBillConsp;
                    objclsGetTOD.TODOffPeakAmount = objclsGetTOD.TODOffPeakRate * objclsGetTOD.dTODOffBillConsp;
                    objclsGetTOD.TODNormalPeakAmount = objclsGetTOD.TODNormalPeakRate * objclsGetTOD.dTODNormalBillConsp;

                    objclsGetTOD.TODCharges = objclsGetTOD.TODMorningPeakAmount + objclsGetTOD.TODONPeakAmount + objclsGetTOD.TODOffPeakAmount + objclsGetTOD.TODNormalPeakAmount;
                }
                objGetTOD.objclsGetTOD = objclsGetTOD;
                return objGetTOD;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable GetTODCalcCharges(int ClientCode, int TariffCode)
        {
            try
            {
                PGSqlConnection objConnection = new PGSqlConnection(System.Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                NpgsqlCommand objSqlComm = new NpgsqlCommand("sp_gettodcharges");
                // Client code 100 asks for tariff code 0 whatever its own tariff code is; other
                // clients ask by their tariff code.
                objSqlComm.Parameters.AddWithValue("tariff_code", ClientCode == 100 ? 0 : TariffCode);
                DataTable DataTable = objConnection.FetchDataTable(objSqlComm);
                return DataTable;
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }
    }
    #endregion
}
