/*
 * Looks up the TMC charge for one connection by passing its capacity, supply voltage, type,
 * reading date, BM and a demand figure to the billgeneration_fetch_tmc_amount procedure.
 * GetTMCAmount picks the demand figure, stores the bill days between the two reading dates, runs
 * the query and copies tmc_amt back onto the same clsGetTMC object it returns.
 */
using System;
using System.Data;
using ZALDENIX.PGSQL.DAL;
using Npgsql;
using System.Configuration;

namespace ZALDENIX.CALCULATION
{
    #region MemberClasses
    public class clsGetTMC
    {
        public double SupplyVoltage { get; set; }
        public int SupplyVoltageId { get; set; }
        public int BillDays { get; set; }
        public string ReadingDay { get; set; }
        public string PreviousReadingDay { get; set; }
        public double TMCCharges { get; set; }
        public double ContractDemandKVA { get; set; }
        public int Type { get; set; }
        public decimal BM { get; set; }
        public double DTC_Capacity { get; set; }
        public double LoadKW { get; set; }
        public int TariffCode { get; set; }
        public string TariffCategory { get; set; }
    }

    public class GetTMC
    {
        /// <summary>
        /// This field is set from the argument at the start of GetTMCAmount, so after a call this
        /// instance and the returned wrapper share the same clsGetTMC object.
        /// </summary>
        public clsGetTMC objclsGetTMC;

        public GetTMC GetTMCAmount(GetTMC ObjGetTMC)
        {
            objclsGetTMC = ObjGetTMC.objclsGetTMC;
            try
            {
                double iEnergy = 0;
                // HT categories and tariff code 941 send ContractDemandKVA; every other case sends
                // LoadKW, both through the contract_demand_kva parameter.
                if (objclsGetTMC.TariffCategory == "HT" || objclsGetTMC.TariffCode == 941)
                {
                    iEnergy = objclsGetTMC.ContractDemandKVA;
                }
                else
                {
                    iEnergy = objclsGetTMC.LoadKW;
                }

                // The days between the reading dates are rounded to a whole number and stored on
                // the object, but they are not sent to the procedure.
                objclsGetTMC.BillDays = Convert.ToInt32(getNoofDays(objclsGetTMC.PreviousReadingDay, objclsGetTMC.ReadingDay));

                PGSqlConnection objConnection = new PGSqlConnection(System.Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                NpgsqlCommand objSqlComm = new NpgsqlCommand("billgeneration_fetch_tmc_amount");
                objSqlComm.Parameters.AddWithValue("capacity", Convert.ToDecimal(objclsGetTMC.DTC_Capacity));
                objSqlComm.Parameters.AddWithValue("supplyvoltage_id", objclsGetTMC.SupplyVoltageId);
                objSqlComm.Parameters.AddWithValue("type", objclsGetTMC.Type);
                objSqlComm.Parameters.AddWithValue("reading_date", objclsGetTMC.ReadingDay);
                objSqlComm.Parameters.AddWithValue("bm", objclsGetTMC.BM);
                objSqlComm.Parameters.AddWithValue("contract_demand_kva", Convert.ToDecimal(iEnergy));
                DataTable dtTmcAmount = objConnection.FetchDataTable(objSqlComm);

                // Each row overwrites TMCCharges, so the last row wins; with no rows TMCCharges
                // keeps the value it came in with.
                foreach (DataRow dr in dtTmcAmount.Rows)
                {
                    objclsGetTMC.TMCCharges = Convert.ToDouble(dr["tmc_amt"]);

                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            ObjGetTMC.objclsGetTMC = objclsGetTMC;
            return ObjGetTMC;
        }

        /// <summary>
        /// Returns the days from the previous to the current reading date, fractional days
        /// included.
        /// </summary>
        private static double getNoofDays(string prevreadingdate, string sReadingDate)
        {
            try
            {
                DateTime PDT = Convert.ToDateTime(prevreadingdate);
                DateTime CDT = Convert.ToDateTime(sReadingDate);

                TimeSpan ts = (CDT - PDT);
                return ts.TotalDays;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
    #endregion
}
