/*
 * Computes the rural rebate for a bill on a clsGetRuralRebate object. The per-connection amount
 * and rate come from the billgeneration_fetch_rural_rebate command, keyed on tariff, BM, units and
 * both reading dates. CalculateRuralRebate rounds that amount, multiplies it by the number of
 * connections, and writes the results back. GetRuralRebateCharges runs the query.
 */
using System;
using ZALDENIX.PGSQL.DAL;
using System.Data;
using Npgsql;
using System.Configuration;

namespace ZALDENIX.CALCULATION
{   
    public class GetRuralRebate
    {
        public clsGetRuralRebate clsGetRuralRbt;
       
        /// <summary>
        /// The argument must carry a populated clsGetRuralRbt. The same object is updated and
        /// returned inside the argument.
        /// </summary>
        public GetRuralRebate CalculateRuralRebate(GetRuralRebate objGetRuralRebate)
        {
            clsGetRuralRbt = objGetRuralRebate.clsGetRuralRbt;
            double Rebate = 0, RebateforPrint = 0, dRebaterate=0;
            try
            {
                DataTable dt = new DataTable();
                dt = GetRuralRebateCharges(clsGetRuralRbt.TraiffCode, clsGetRuralRbt.BM, clsGetRuralRbt.Units, clsGetRuralRbt.PreviousReading, clsGetRuralRbt.PresentReading);
                // With no row, Rebate stays 0, and the outputs guarded below are left as they
                // arrived.
                if (dt.Rows.Count > 0)
                {
                    Rebate = Convert.ToDouble(dt.Rows[0]["rebate"]);
                    dRebaterate = Convert.ToDouble(dt.Rows[0]["rebate_rate"]);
                    Rebate = Convert.ToDouble((Rebate).ToString("0##.##"));
                }
                // Single_Con_RuralRebate keeps the per-connection figure. For example, 12.5 across
                // 3 connections gives the details string "Total Rural Rebate = -12.5 x 3" and a
                // total of 37.5.
                if (clsGetRuralRbt.NoOfConnections > 1)
                {
                    clsGetRuralRbt.Single_Con_RuralRebate = Rebate;
                    double SingleUnit = Rebate * clsGetRuralRbt.NoOfConnections;
                    clsGetRuralRbt.RuralRebateDetails = "Total Rural Rebate = -" + Convert.ToDouble(Rebate.ToString("0##.##")) + " x " + clsGetRuralRbt.NoOfConnections;
                    Rebate = SingleUnit;
                    Rebate = Math.Round(Rebate * 100, 0, MidpointRounding.AwayFromZero) / 100;
                }
                else
                {
                    Rebate = Math.Round(Rebate * 100, 0, MidpointRounding.AwayFromZero) / 100;
                    clsGetRuralRbt.Single_Con_RuralRebate = Rebate;
                }
                RebateforPrint = Math.Round(Rebate * 100, 0, MidpointRounding.AwayFromZero) / 100;
                Rebate = Convert.ToDouble((Rebate).ToString("0##.##"));
                // The rebate, its name and its rate are only written when the total is positive.
                // Single_Con_RuralRebate is written in every case.
                if (Rebate > 0)
                {
                    clsGetRuralRbt.RuralRebate = Rebate;
                    clsGetRuralRbt.sRuralRebateName = "RURAL REBATE";
                    clsGetRuralRbt.RebateRate = dRebaterate;
                }
                objGetRuralRebate.clsGetRuralRbt = clsGetRuralRbt;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return objGetRuralRebate;
        }
        /// <summary>
        /// bm and units are sent as decimal values; the reading dates are passed as unparsed
        /// strings.
        /// </summary>
        public DataTable GetRuralRebateCharges(int tariff_code, double bm, double units, string sPreviousReading, string sPresentReading)
        {
            try
            {
                DataTable dt = new DataTable();
                PGSqlConnection slavedb = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                NpgsqlCommand objNpgsqlCommand = new NpgsqlCommand("billgeneration_fetch_rural_rebate");
                objNpgsqlCommand.Parameters.AddWithValue("tariff_code", tariff_code);
                objNpgsqlCommand.Parameters.AddWithValue("bm", Convert.ToDecimal(bm));
                objNpgsqlCommand.Parameters.AddWithValue("units", Convert.ToDecimal(units));
                objNpgsqlCommand.Parameters.AddWithValue("prev_readingdate", sPreviousReading);
                objNpgsqlCommand.Parameters.AddWithValue("pres_readingdate", sPresentReading);
                dt = slavedb.FetchDataTable(objNpgsqlCommand);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
    /// <summary>
    /// This is the input and output record for CalculateRuralRebate. TraiffCode, BM, Units, both
    /// readings and NoOfConnections come in. The rebate, its name, its rate and the details are
    /// written back.
    /// </summary>
    public class clsGetRuralRebate
    {
        public int TraiffCode { get; set; }
        public double BM { get; set; }
        public double Units { get; set; }
        public string PreviousReading { get; set; }
        public string PresentReading { get; set; }
        public string sRuralRebateName { get; set; }
        public double RuralRebate { get; set; }
        public double RebateRate { get; set; }
        public int NoOfConnections { get; set; }
        public double Single_Con_RuralRebate { get; set; }
        public string RuralRebateDetails { get; set; } = "";
    }
}
