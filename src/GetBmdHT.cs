/*
 * Computes a demand amount from an account's contract demand in kVA. CalcBmdHT quarter-rounds the
 * contract demand unless ClientCode is 200. It then passes the tariff together with the raw and
 * adjusted contract demand to CalclateNewHTBMD, which queries a PostgreSQL function. The result is
 * scaled by BM, rounded to a whole number, and written to RecordedBMD and BMDPenality on the
 * shared clsGetBmdHT. GetRecenttariffDate runs a separate query for a tariff date.
 */
using System;
using ZALDENIX.PGSQL.DAL;
using Npgsql;
using System.Data;
using System.Configuration;


namespace ZALDENIX.CALCULATION             
{
    public class GetBmdHT
    {
        public clsGetBmdHT objclsGetBmdHT;

        public GetBmdHT CalcBmdHT(GetBmdHT objGetBmdHT)
        {
            objclsGetBmdHT = objGetBmdHT.objclsGetBmdHT;
            try
            {
                double dContractKVALoad = 0.00;

                if (objclsGetBmdHT.ClientCode == 200)
                {
                    dContractKVALoad = objclsGetBmdHT.dContractMDKVA;
                }
                else
                {
                    // Quarter rounding uses the to-even rule: 12.3 is 49.2 quarters, which rounds
                    // to 49, giving 12.25.
                    dContractKVALoad = Math.Round(objclsGetBmdHT.dContractMDKVA * 4) / 4;
                }
                string stariffdate;
                stariffdate = GetRecenttariffDate(1);
                double BMD = 0;

                // The raw contract demand fills excess_load_kva and the adjusted one fills
                // excess_load_hp; for client 200 both are the same value.
                BMD = CalclateNewHTBMD(objclsGetBmdHT.TariffCode, objclsGetBmdHT.dContractMDKVA, dContractKVALoad);
                // Rounds to a whole number with midpoints away from zero, so 250.5 with BM 1 gives
                // 251. The two-decimal pass that follows leaves a whole number unchanged.
                objclsGetBmdHT.RecordedBMD = Math.Round(BMD * objclsGetBmdHT.BM, 0, MidpointRounding.AwayFromZero);

                BMD = objclsGetBmdHT.RecordedBMD;
                BMD = Convert.ToDouble(BMD.ToString("0##.##"));
                objclsGetBmdHT.BMDPenality = BMD;

                objGetBmdHT.objclsGetBmdHT = objclsGetBmdHT;

                return objGetBmdHT;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public double CalclateNewHTBMD(int tariff_code, double excessLoad_kva, double excessLoad_hp)
        {
            double dBMD = 0.00;
            try
            {
                PGSqlConnection obj_pg_connect = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                NpgsqlCommand objPgSql;
                objPgSql = new NpgsqlCommand("billgeneration_fetch_ht_bmd_charges");

                objPgSql.Parameters.AddWithValue("tariff_code", tariff_code);
                objPgSql.Parameters.AddWithValue("excess_load_kva", Convert.ToDecimal(excessLoad_kva));
                objPgSql.Parameters.AddWithValue("excess_load_hp", Convert.ToDecimal(excessLoad_hp));

                dBMD = Convert.ToDouble(obj_pg_connect.StringGetValue(objPgSql));
                dBMD = Convert.ToDouble(dBMD.ToString("0##.##"));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dBMD;
        }

        /// <summary>
        /// Runs get_tariffdate with Rank as tariff_year and keeps tariff_date from the last row. No
        /// rows, or a DBNull cell, give an empty string.
        /// </summary>
        public string GetRecenttariffDate(int Rank)
        {
            string rate = "";
            try
            {
                PGSqlConnection obj_pg_connect = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                NpgsqlCommand objPgSql = new NpgsqlCommand("get_tariffdate");
                objPgSql.Parameters.AddWithValue("tariff_year", Rank);

                DataTable dt = obj_pg_connect.FetchDataTable(objPgSql);
              
                foreach (DataRow dr in dt.Rows)
                {
                    rate = Convert.ToString(dr["tariff_date"]);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return rate;
        }
    }
}
