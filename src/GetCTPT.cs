/*
 * Fills BillDays from the gap between the previous and current reading dates. It looks up the
 * CT_PT_ID rate as of the reading date and multiplies it by BM into CT_PT_Amount. GetCTPTAmount
 * updates the clsGetCTPT held in the wrapper and returns that wrapper.
 */
using System;
using System.Data;
using ZALDENIX.PGSQL.DAL;
using Npgsql;
using System.Configuration;

namespace ZALDENIX.CALCULATION
{
    public class GetCTPT
    {
        public clsGetCTPT objclsGetCTPT;


        public GetCTPT GetCTPTAmount(GetCTPT ObjGetCTPT)
        {
            objclsGetCTPT = ObjGetCTPT.objclsGetCTPT;
            try
            {
                // Convert.ToInt32 rounds the fractional day count with ties to even, so 30.5
                // becomes 30. A reading date earlier than the previous one gives a negative count.
                objclsGetCTPT.BillDays = Convert.ToInt32(getNoofDays(objclsGetCTPT.PreviousReadingDay, objclsGetCTPT.ReadingDay));

                PGSqlConnection obj_pg_connect = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                NpgsqlCommand objPgSql;
                objPgSql = new NpgsqlCommand("billgeneration_fetch_ctpt_amount");
                objPgSql.Parameters.AddWithValue("ctpt_id", objclsGetCTPT.CT_PT_ID);
                objPgSql.Parameters.AddWithValue("reading_date", objclsGetCTPT.ReadingDay);

                DataTable dt = obj_pg_connect.FetchDataTable(objPgSql);
                
                // Only the last row's ctpt_rate is kept. With no rows, CT_PT_Amount keeps its
                // incoming value, which is then still scaled by BM.
                foreach (DataRow dr in dt.Rows)
                {
                    objclsGetCTPT.CT_PT_Amount = Convert.ToDouble(dr["ctpt_rate"]);
                }
                // Rounds to two digits with the to-even rule at midpoints; a rate of 120 with BM
                // 1.5 gives 180.
                objclsGetCTPT.CT_PT_Amount = Math.Round(objclsGetCTPT.CT_PT_Amount * objclsGetCTPT.BM, 2);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            ObjGetCTPT.objclsGetCTPT = objclsGetCTPT;
            return ObjGetCTPT;
        }

        /// <summary>
        /// Both strings are parsed with the current culture, and a non-date string throws
        /// FormatException.
        /// </summary>
        static private double getNoofDays(string prevreadingdate, string sReadingDate)
        {
            try
            {
                DateTime startdate = Convert.ToDateTime(prevreadingdate );
                DateTime enddate = Convert.ToDateTime(sReadingDate );
                TimeSpan dt = enddate - startdate;
                return dt.TotalDays;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }

}
