/*
 * Computes an account's FAC charge for a meter reading. It picks a previous reading date, calls a
 * stored procedure for the FAC amount, rate and units, and writes the rounded total back onto the
 * clsGetFACMEPDCL object the caller passed in. CaluclateFAC reads its inputs from that shared
 * object, folds the result into lstFACDetails, and multiplies the FAC by NoofConn when it is above
 * 1. The static helpers read a recent FAC date by rank through get_facdate and turn it into a
 * month count. Every database call builds a PGSqlConnection from the pgSQLPassword app setting
 * against "pgSqlSlave".
 */
using ZALDENIX.PGSQL.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace ZALDENIX.CALCULATION
{
    /// <summary>
    /// Inputs and outputs for CaluclateFAC: it reads sReadingDate, prevreadingdate,
    /// sCurMnthMeterStatus, TariffCode, accountID, Units, BM and NoofConn, and it writes FAC,
    /// FACDetails and sbFac_BillingDetails.
    /// </summary>
    public class clsGetFACMEPDCL
    {
        #region BO Starts
        public string sReadingDate { get; set; }
        public int Daydiff { get; set; }
        public double BM { get; set; }
        public int TariffCode { get; set; }
        public double Units { get; set; }
        public string accountID { get; set; }
        public double dFACUnits { get; set; }
        public double dFACRate { get; set; } = 0;
        public double dFACAmount { get; set; } = 0;
        public string FACDetails { get; set; } = "";
        public double FAC { get; set; }
        public string sCurMnthMeterStatus { get; set; }
        public string prevreadingdate { get; set; }
        public StringBuilder sbFac_BillingDetails { get; set; }
        /// <summary>
        /// When this is 0 or 1, FAC is left as computed; only values above 1 multiply it.
        /// </summary>
        public int NoofConn { get; set; } //To get FAC if more than 1 connection
        #endregion
    }

    public class GetFACMEPDCL
    {
        #region Objects And List
        public clsGetFACMEPDCL objclsGetFACMEPDCL;
        /// <summary>
        /// CaluclateFAC adds its new result to any entries already here before summing, so entries
        /// left by an earlier call on the same object are folded into the total. Afterwards the
        /// list holds exactly one entry.
        /// </summary>
        public List<clsGetFAC> lstFACDetails { get; set; } = new List<clsGetFAC>();
        #endregion

        public GetFACMEPDCL()
        {
            objclsGetFACMEPDCL = new clsGetFACMEPDCL();
        }
        public GetFACMEPDCL CaluclateFAC(GetFACMEPDCL objGetFAC)
        {
            // Works on the argument's object rather than this instance's own. The same reference
            // is written back at the end, so the caller sees every change on the object it passed
            // in.
            objclsGetFACMEPDCL = objGetFAC.objclsGetFACMEPDCL;
            try
            {
                bool isMoreThan = true;
                double FAC = 0, UnitsforFAC = 0, noofDays = 0, finalBM = 0;
                string Details = "";
                double oldBM = objclsGetFACMEPDCL.BM;


                int Rank = 0;
                double BM = 0;
                string prevReadingdate = "";
                string readingdate = "";
                string sReadingDate = "";
                double EC = objclsGetFACMEPDCL.Units / oldBM;

                // sCurMnthMeterStatus must not be null, or Equals throws. For statuses "1", "2",
                // "7" and "15", the previous date is one calendar month before the reading date;
                // AddMonths clamps the day, so a reading on 31 March gives the last day of
                // February.
                if (objclsGetFACMEPDCL.sCurMnthMeterStatus.Equals("2") || objclsGetFACMEPDCL.sCurMnthMeterStatus.Equals("7")
                    || objclsGetFACMEPDCL.sCurMnthMeterStatus.Equals("1") || objclsGetFACMEPDCL.sCurMnthMeterStatus.Equals("15"))
                {
                    DateTime oDate = Convert.ToDateTime(objclsGetFACMEPDCL.sReadingDate);
                    oDate = oDate.AddMonths(-1);
                    prevReadingdate = oDate.ToString("yyyy-MM-dd");
                }
                else
                {
                    prevReadingdate = objclsGetFACMEPDCL.prevreadingdate;
                }

                // readingdate is the culture-dependent default text of the parsed date, while the
                // procedure below receives the raw sReadingDate string.
                readingdate = Convert.ToString(Convert.ToDateTime(objclsGetFACMEPDCL.sReadingDate));
                string[] facResult = GetFACAmount(objclsGetFACMEPDCL.sReadingDate, prevReadingdate, objclsGetFACMEPDCL.TariffCode, objclsGetFACMEPDCL.accountID);

                objGetFAC.lstFACDetails.Add(new clsGetFAC()
                {
                    dFACUnits = Convert.ToDouble(facResult[2]),
                    dFACRate = Convert.ToDouble(facResult[1]),
                    dFACAmount = Convert.ToDouble(facResult[0]),
                    sReadingDate = readingdate
                });

                // Totals amounts and units and averages rates across the list. For example,
                // amounts 10 and 20 with rates 0.5 and 0.7 collapse to one entry with amount 30
                // and rate 0.6; a single entry passes through unchanged.
                double sumfacamount = objGetFAC.lstFACDetails.Sum(sum => sum.dFACAmount);
                double sumfacunit = objGetFAC.lstFACDetails.Sum(sum => sum.dFACUnits);
                double avgFac = objGetFAC.lstFACDetails.Average(average => average.dFACRate);
                objGetFAC.lstFACDetails = new List<clsGetFAC>();
                objGetFAC.lstFACDetails.Add(new clsGetFAC()
                {
                    dFACUnits = sumfacunit,
                    dFACRate = avgFac,
                    dFACAmount = sumfacamount,
                    sReadingDate = readingdate
                });

                // The builder is replaced on every call, so text from earlier calls is dropped;
                // only non-blank Details is appended.
                objclsGetFACMEPDCL.sbFac_BillingDetails = new StringBuilder();
                if (Details.Trim().Length > 0)
                {
                    objclsGetFACMEPDCL.sbFac_BillingDetails.Append(Details.Trim());
                }

                // Rounds to two decimals, half away from zero: 12.125 becomes 1212.5, then 1213,
                // then 12.13.
                objclsGetFACMEPDCL.FAC = Math.Round(sumfacamount * 100d, 0, MidpointRounding.AwayFromZero) / 100d;
                // The "0##.##" format keeps at most two decimals and is parsed back with the same
                // current culture, so an already rounded value passes through unchanged.
                objclsGetFACMEPDCL.FAC = Convert.ToDouble(objclsGetFACMEPDCL.FAC.ToString("0##.##"));

                #region Two Connection FAC
                // The account's FAC, computed above, is multiplied by the number of connections.
                if (objclsGetFACMEPDCL.NoofConn > 1)
                {
                    double TotalFAC = 0;
                    // Example: FAC 12.13 with NoofConn 3 gives 36.39, which is then rounded to two
                    // decimals again.
                    TotalFAC = (Convert.ToDouble(objclsGetFACMEPDCL.FAC.ToString("0##.##"))) * objclsGetFACMEPDCL.NoofConn;
                    TotalFAC = Math.Round(TotalFAC * 100d, 0, MidpointRounding.AwayFromZero) / 100d;
                    TotalFAC = Convert.ToDouble(TotalFAC.ToString("0##.##"));
                    // FACDetails is built before FAC is overwritten on the next line, so it shows
                    // the per-connection value, such as "Total FAC = 12.13 x 3".
                    objclsGetFACMEPDCL.FACDetails = "Total FAC = " + (Convert.ToDouble(objclsGetFACMEPDCL.FAC.ToString("0##.##"))) + " x " + objclsGetFACMEPDCL.NoofConn;
                    objclsGetFACMEPDCL.FAC = TotalFAC;
                }
                #endregion
                objGetFAC.objclsGetFACMEPDCL = objclsGetFACMEPDCL;
                return objGetFAC;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Calls sp_get_lasttwomonthfacamount with both reading dates, the tariff and the account,
        /// and declares three text outputs. The names array tells conn.Execute which outputs to
        /// read, and the array it returns replaces the names, in the same order: amount, rate,
        /// units.
        /// </summary>
        public string[] GetFACAmount(string readingdate, string prevReadingdate, int tariffcode, string accountId)
        {
            string[] SPOutPutValue = new string[3];
            PGSqlConnection conn = new PGSqlConnection(Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
            Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand("sp_get_lasttwomonthfacamount");
            cmd.Parameters.AddWithValue("readingdate", readingdate);
            cmd.Parameters.AddWithValue("prevreadingdate", prevReadingdate);
            cmd.Parameters.AddWithValue("tariffcode", tariffcode);
            cmd.Parameters.AddWithValue("accountid", accountId);
            cmd.Parameters.Add("facamount", NpgsqlTypes.NpgsqlDbType.Text).Direction = ParameterDirection.Output;
            cmd.Parameters.Add("fac_rate", NpgsqlTypes.NpgsqlDbType.Text).Direction = ParameterDirection.Output;
            cmd.Parameters.Add("ec_amount", NpgsqlTypes.NpgsqlDbType.Text).Direction = ParameterDirection.Output;
            SPOutPutValue[0] = "facamount";
            SPOutPutValue[1] = "fac_rate";
            SPOutPutValue[2] = "ec_amount";
            SPOutPutValue = conn.Execute(cmd, SPOutPutValue, 3);
            return SPOutPutValue;
        }
        /// <summary>
        /// Copies rate, amount and units from GetLastTwoMonthECAmount only when exactly three
        /// values come back. Otherwise the object keeps its earlier values, and the method returns
        /// whatever dFACAmount already held, 0 by default.
        /// </summary>
        public double GetFACCharge(string FACDate, clsGetFACMEPDCL objclsGetFAC)
        {
            try
            {
                string[] Result = GetLastTwoMonthECAmount(FACDate, objclsGetFAC.accountID, objclsGetFAC.TariffCode, objclsGetFAC.sReadingDate);
                if (Result.Length == 3)
                {
                    objclsGetFAC.dFACRate = Convert.ToDouble(Result[1]);
                    objclsGetFAC.dFACAmount = Convert.ToDouble(Result[0]);
                    objclsGetFAC.dFACUnits = Convert.ToDouble(Result[2]);
                }

                return objclsGetFAC.dFACAmount;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns the whole number of months between the FAC date found for Rank and the reading
        /// date, as an absolute value, so argument order doesn't matter. When no FAC date is found,
        /// it returns 0.
        /// </summary>
        public static double NoofMonthsFAC(int Rank, string sReadingDate, int Daydiff)
        {
            string recentFacdate = GetRecentFACDate(Rank);
            double noofDays = 0;
            try
            {
                if (recentFacdate != "")
                {
                    double diffdays = getNoofDays(recentFacdate, sReadingDate);
                    // Divides the day difference by an average month of 30.4375 days, and
                    // Convert.ToInt32 rounds to the nearest integer. For example, 91 days gives
                    // 2.99, which becomes 3.
                    noofDays = Convert.ToInt32((Convert.ToDateTime(recentFacdate).Subtract(Convert.ToDateTime(sReadingDate)).Days) / (30.4375));
                }
            }
            catch (Exception)
            {
                throw;
            }
            return Math.Abs(noofDays);
        }
        /// <summary>
        /// Returns the fac_from_date of the last row get_facdate returns, or an empty string when
        /// there are no rows.
        /// </summary>
        public static string GetRecentFACDate(int Rank)
        {
            string recentFacdate = "";
            try
            {
                DataTable dtRecFAC = GetRecentFACDateBL(Rank);

                // Each row overwrites the previous value, so only the final row counts.
                foreach (DataRow dr in dtRecFAC.Rows)
                {
                    recentFacdate = Convert.ToString(dr["fac_from_date"]);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return recentFacdate;
        }
        /// <summary>
        /// Returns fractional days from the previous date to the current one; the result is
        /// negative when the previous date is later.
        /// </summary>
        private static double getNoofDays(string prevreadingdate, string sReadingDate)
        {
            try
            {
                DateTime prevDate = Convert.ToDateTime(prevreadingdate);
                DateTime currDate = Convert.ToDateTime(sReadingDate);
                TimeSpan diff1 = currDate - prevDate;

                return diff1.TotalDays;
            }
            catch (Exception)
            {
                throw;
            }
        }
        public static DataTable GetRecentFACDateBL(int Rank)
        {
            try
            {
                PGSqlConnection Conn = new PGSqlConnection(Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand("get_facdate");
                cmd.Parameters.AddWithValue("rank", Rank);

                System.Data.DataTable dt = Conn.FetchDataTable(cmd);
                return dt;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Uses sp_getlasttwomonthfacamount, which is spelled differently from the procedure in
        /// GetFACAmount, and passes facdate where that method passes the previous reading date. The
        /// outputs come back in the same amount, rate, units order.
        /// </summary>
        public string[] GetLastTwoMonthECAmount(string FACDate, string accountID, int tariffcode, string readingDate)
        {
            DataTable dtFacDetails = new DataTable();
            try
            {
                // The parse result is not passed on, but an unparseable FACDate throws
                // FormatException here, before any database work.
                DateTime startDate = Convert.ToDateTime(FACDate);

                string[] SPOutPutValue = new string[3];
                PGSqlConnection conn = new PGSqlConnection(Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");

                Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand("sp_getlasttwomonthfacamount");
                cmd.Parameters.AddWithValue("facdate", FACDate);
                cmd.Parameters.AddWithValue("readingdate", readingDate);
                cmd.Parameters.AddWithValue("tariffcode", tariffcode);
                cmd.Parameters.AddWithValue("accountid", accountID);
                cmd.Parameters.Add("facamount", NpgsqlTypes.NpgsqlDbType.Text).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("fac_rate", NpgsqlTypes.NpgsqlDbType.Text).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("ec_amount", NpgsqlTypes.NpgsqlDbType.Text).Direction = ParameterDirection.Output;
                SPOutPutValue[0] = "facamount";
                SPOutPutValue[1] = "fac_rate";
                SPOutPutValue[2] = "ec_amount";
                SPOutPutValue = conn.Execute(cmd, SPOutPutValue, 3);

                return SPOutPutValue;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
