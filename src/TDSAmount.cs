/*
 * Loads TDS details for an account and billing month from billgeneration_gettdsdetail into a new
 * TDSAmount object.
 */
using ZALDENIX.PGSQL.DAL;
using System;
using System.Data;

namespace ZALDENIX.CALCULATION
{
    public class TDSAmount
    {
        public double tdsDeclaredAmount { get; set; }
        public double tdsActualAmount { get; set; }
        public double tdsDiffAmount { get; set; }
        public string tdsMonth { get; set; }
        public int tdsTransId { get; set; }
        public double ArrearTDS { get; set; }
        public bool isTDS { get; set; }
        /// <summary>
        /// Returns a fresh object rather than filling this one, and reads only the first row. With
        /// no rows, every field keeps its default: 0, null or false.
        /// </summary>
        public TDSAmount GetTDSAmount(string accountId, string readingDate)
        {
            TDSAmount objTDS = new TDSAmount();
            string[] BO = new string[4];
            try
            {
                PGSqlConnection conn = new PGSqlConnection(Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["pgSQLPassword"]));
                System.Data.DataTable dt = new System.Data.DataTable();
                Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand("billgeneration_gettdsdetail");
                cmd.Parameters.AddWithValue("accountid", accountId);
                cmd.Parameters.AddWithValue("billingmonth", readingDate);
                dt = conn.FetchDataTable(cmd);
                if (dt.Rows.Count > 0)
                {
                    // A DBNull in any numeric or boolean column makes Convert throw
                    // InvalidCastException, while a DBNull TD_MONTH becomes an empty string.
                    objTDS.tdsDeclaredAmount = Convert.ToDouble(dt.Rows[0]["TD_AMOUNT"]);
                    objTDS.tdsActualAmount = Convert.ToDouble(dt.Rows[0]["TDSR_ACTUAL_TDS"]);
                    objTDS.tdsDiffAmount = Convert.ToDouble(dt.Rows[0]["TDSR_DIFF_TDS"]);
                    objTDS.tdsMonth = Convert.ToString(dt.Rows[0]["TD_MONTH"]);
                    objTDS.tdsTransId = Convert.ToInt32(dt.Rows[0]["TDSR_ID"]);
                    objTDS.ArrearTDS = Convert.ToDouble(dt.Rows[0]["TDS_ARREARS"]);
                    // isTDS comes from onboard_consumerid. A nonzero number gives true, and text
                    // must read "True" or "False", or Convert.ToBoolean throws.
                    objTDS.isTDS = Convert.ToBoolean(dt.Rows[0]["onboard_consumerid"]);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return objTDS;
        }
    }
}
