/*
 * Computes the amount payable to a consumer whose net generation exceeds net consumption. The
 * surplus units are priced at the SRFTP rate from proc_get_srftp_rate and rounded to a whole
 * amount. PayabletoConsumer works on the caller's clsGetPayabletoConsumer object and writes the
 * rate and the payable back onto it.
 */
using ZALDENIX.PGSQL.DAL;
using System;

namespace ZALDENIX.CALCULATION
{
    public class clsGetPayabletoConsumer
    {
        #region BO Starts
        public string shiddenAccountid { get; set; }
        public string sReadingDate { get; set; }
        public double dNetGeneration { get; set; }
        public double dNetConsumption { get; set; }
        public double dSRFTPRate { get; set; }
        public double dPayableforConsumer { get; set; }


        #endregion
    }

    public class GetPayabletoConsumer
    {
        #region Objects And List
        public clsGetPayabletoConsumer objclsGetPayabletoConsumer;
        #endregion
        public GetPayabletoConsumer PayabletoConsumer(GetPayabletoConsumer objGetPayabletoConsumer)
        {
            objclsGetPayabletoConsumer = objGetPayabletoConsumer.objclsGetPayabletoConsumer;
            try
            {
                objclsGetPayabletoConsumer.dSRFTPRate = getSRFTPCharges(objclsGetPayabletoConsumer.shiddenAccountid, objclsGetPayabletoConsumer.sReadingDate);
                // A payment is set only when generation exceeds consumption, consumption is above
                // zero and the rate is positive. In every other case, dPayableforConsumer keeps
                // whatever value it came in with. Example: generation 500, consumption 300 and
                // rate 2.5 give 500.
                if (objclsGetPayabletoConsumer.dNetGeneration > objclsGetPayabletoConsumer.dNetConsumption && objclsGetPayabletoConsumer.dNetConsumption > 0)
                {
                    if (objclsGetPayabletoConsumer.dSRFTPRate > 0)
                    {
                        objclsGetPayabletoConsumer.dPayableforConsumer = (objclsGetPayabletoConsumer.dNetGeneration - objclsGetPayabletoConsumer.dNetConsumption) * objclsGetPayabletoConsumer.dSRFTPRate;
                    }
                }
                // Multiplying by 100 and dividing by 100 cancel out, so this rounds to a whole
                // number, half away from zero: 500.5 becomes 501.
                objclsGetPayabletoConsumer.dPayableforConsumer = Math.Round(objclsGetPayabletoConsumer.dPayableforConsumer * 100 / 100, 0, MidpointRounding.AwayFromZero);
                objclsGetPayabletoConsumer.dPayableforConsumer = Convert.ToDouble(objclsGetPayabletoConsumer.dPayableforConsumer.ToString("0##.##"));
                objGetPayabletoConsumer.objclsGetPayabletoConsumer = objclsGetPayabletoConsumer;
                return objGetPayabletoConsumer;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public double getSRFTPCharges(string sAccountid, string sReadingDate)
        {
            try
            {
                PGSqlConnection conn = new PGSqlConnection(Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["pgSQLPassword"]));
                Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand("proc_get_srftp_rate");
                cmd.Parameters.AddWithValue("accountid", sAccountid);
                cmd.Parameters.AddWithValue("readingdate", sReadingDate);
                string sOutputValue = conn.StringGetValue(cmd);
                if (sOutputValue == "0" || sOutputValue == null || sOutputValue == "")
                    sOutputValue = "0";
                return Convert.ToDouble(sOutputValue);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
