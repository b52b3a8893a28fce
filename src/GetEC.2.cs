/*
 * Prices the energy charge EC for one consumer from its units and tariff slab rows fetched through
 * PostgreSQL procedures. CalculateECTax adjusts the units, then for each tariff period calls
 * GetECChargesTax to add slab charges onto EC and UpdateECSlab to copy scaled slab entries,
 * multiplying each period's charge by its months. NoofMonths and GetRecenttariffDate turn a rank
 * into a tariff date and a month count. All steps share one clsGetECTax object through the
 * GetECTax wrapper, so Units, TariffCode, TariffDate and EC carry from call to call.
 */
using System;
using System.Data;
using System.Collections.Generic;
using ZALDENIX.PGSQL.DAL;
using Npgsql;
using System.Configuration;

namespace ZALDENIX.CALCULATION
{
    #region MemberClasses
    /// <summary>
    /// Holds one calculation's inputs and results, which the methods below overwrite in place;
    /// UpdateECSlab reuses the type for slab entries with only ECRateSlab, ECUnitsSlab,
    /// ECSlabAmount and Sequence set.
    /// </summary>
    public class clsGetECTax
    {
        public string sReadingDate { get; set; }
        public int Daydiff { get; set; }
        public double BM { get; set; }
        public string sCurMnthMeterStatus { get; set; }
        public double AverageUnits { get; set; }
        public double Units { get; set; }
        public double MeterConstant { get; set; }
        public double MCUnits { get; set; }
        public int NoofConn { get; set; }
        public decimal dCaptiveEnergy { get; set; }
        public double AssessedUnits { get; set; }
        public double dOpenAccessConsumed { get; set; }
        public double morning_consumption { get; set; }
        public double normal_consumption { get; set; }
        public double onpeak_consumption { get; set; }
        public double offpeak_consumption { get; set; }
        public int TariffCode { get; set; }
        public string TariffDate { get; set; }
        public double EC { get; set; }
        public string ECDetails { get; set; }
        public string sTariff { get; set; }
        public double ECUnitsSlab { get; set; }
        public double ECRateSlab { get; set; }
        public double ECSlabAmount { get; set; }
        public int Sequence { get; set; }
        public string TariffCategory { get; set; }
        public int ClientCode { get; set; }
        public string BulksupplyDetails { get; set; } = "";
    }

    public class GetECTax
    {
        public clsGetECTax objclsGetECTax;
        /// <summary>
        /// UpdateECSlab appends here on every call and nothing here clears it, so scaled entries
        /// from all tariff periods build up in call order.
        /// </summary>
        public List<clsGetECTax> lstECSlabDetailsTemp { get; set; } = new List<clsGetECTax>();
        public List<clsGetECTax> lstECSlabDetails { get; set; } = new List<clsGetECTax>();
        /// <summary>
        /// Returns the same wrapper with EC set on its clsGetECTax. Units are priced per
        /// connection, and in the split branches per month, then multiplied back by months and
        /// NoofConn. Units of zero or less leave EC as it came in.
        /// </summary>
        public GetECTax CalculateECTax(GetECTax objGetECTax)
        {
            clsGetECTax objclsGetECTax = objGetECTax.objclsGetECTax;
            try
            {
                // If there are at least BM months back to the rank-1 tariff date, the units get
                // one pricing pass under that date; fewer months send the code on through higher
                // ranks.
                double iTotalNoofMonths = NoofMonths(1, objclsGetECTax.sReadingDate, objclsGetECTax.Daydiff);
                double iMonthwiseBillDays = 0;
                double BillMonths = 0;
                double MonthDiff = 0;
                double BMBillMonths = objclsGetECTax.BM;
                int TariffRank = 0;
                string sCurMnthMeterStatus = objclsGetECTax.sCurMnthMeterStatus;
                List<clsGetECTax> lstECSlabDetails = new List<clsGetECTax>();

                // These statuses bill AverageUnits times BM and ignore MCUnits, so 150 average
                // units over 2 months give 300; other statuses add MCUnits to Units.
                if (sCurMnthMeterStatus.Equals("1") || sCurMnthMeterStatus.Equals("2") || sCurMnthMeterStatus.Equals("7") || sCurMnthMeterStatus.Equals("15") || sCurMnthMeterStatus.Equals("34") || sCurMnthMeterStatus.Equals("35") || sCurMnthMeterStatus.Equals("37"))
                {
                    objclsGetECTax.Units = objclsGetECTax.AverageUnits * BMBillMonths;
                }
                else
                {
                    objclsGetECTax.Units = objclsGetECTax.Units + objclsGetECTax.MCUnits;
                }

                if (objclsGetECTax.NoofConn > 1)
                {
                    // 600 units on 3 connections are priced as 200, and EC is multiplied back by 3
                    // further down.
                    objclsGetECTax.Units = objclsGetECTax.Units / (objclsGetECTax.NoofConn);
                }
                if (objclsGetECTax.Units > 0)
                {
                    if (objclsGetECTax.dCaptiveEnergy > 0)
                    {
                        objclsGetECTax.Units = objclsGetECTax.Units - Convert.ToDouble(objclsGetECTax.dCaptiveEnergy);
                    }
                    if (objclsGetECTax.AssessedUnits > 0)
                    {
                        objclsGetECTax.Units = objclsGetECTax.Units + objclsGetECTax.AssessedUnits;
                    }

                    if (objclsGetECTax.dOpenAccessConsumed > 0 && objclsGetECTax.ClientCode == 100)
                    {
                        // For client code 100 with open-access consumption, the four time-of-day
                        // consumptions replace Units outright, discarding every adjustment above.
                        objclsGetECTax.Units = objclsGetECTax.morning_consumption + objclsGetECTax.normal_consumption + objclsGetECTax.onpeak_consumption + objclsGetECTax.offpeak_consumption;
                    }
                    if (objclsGetECTax.Units < 0)
                        objclsGetECTax.Units = 0;
                    if (iTotalNoofMonths >= objclsGetECTax.BM)
                    {
                        DataTable dtRecentTariffdate = GetRecenttariffDate(1);
                        objclsGetECTax.TariffDate = dtRecentTariffdate.Rows[0]["tariff_date"].ToString();

                        // With BM other than 1 and status 3, 5 or 36, units are priced per month
                        // and EC is scaled by BM, so 400 units over 2 months are priced as 200 and
                        // then doubled. Otherwise BMBillMonths becomes 1 and the full units are
                        // priced once.
                        if ((BMBillMonths > 1 || BMBillMonths < 1) && (objclsGetECTax.sCurMnthMeterStatus.Equals("3") || objclsGetECTax.sCurMnthMeterStatus.Equals("5") || objclsGetECTax.sCurMnthMeterStatus.Equals("36")))
                        {
                            objclsGetECTax.Units = objclsGetECTax.Units / BMBillMonths;
                        }
                        else
                            BMBillMonths = 1;
                        objGetECTax.objclsGetECTax = objclsGetECTax;
                        // GetECChargesTax writes onto the very object this local refers to, so the
                        // local sees the new EC and the rounded Units.
                        objGetECTax = GetECChargesTax(objGetECTax);
                        objGetECTax = UpdateECSlab(BMBillMonths, 1, objGetECTax);

                        objclsGetECTax.EC = objclsGetECTax.EC * BMBillMonths;
                    }
                    else
                    {
                        // Walks ranks 1, 2, 3 and on. Each rank's tariff date gets the months it
                        // covers beyond those already counted, and the loop stops once the bill
                        // months are used up.
                        bool Continue = true;

                        // Every pass prices the units per month, Total_Usage_Units.
                        double Total_Usage_Units = objclsGetECTax.Units / BMBillMonths;
                        double dTotalEC = 0;

                        while (Continue)
                        {
                            TariffRank++;

                            iMonthwiseBillDays = NoofMonths(TariffRank, objclsGetECTax.sReadingDate, objclsGetECTax.Daydiff) - MonthDiff;

                            DataTable dtRecentTariffdate = GetRecenttariffDate(TariffRank);
                            objclsGetECTax.TariffDate = dtRecentTariffdate.Rows[0]["tariff_date"].ToString();

                            if (iMonthwiseBillDays < BMBillMonths)
                            {
                                BillMonths = iMonthwiseBillDays;
                            }
                            else
                            {
                                BillMonths = BMBillMonths;
                            }

                            // Units is reset each pass because GetECChargesTax rounds it in place.
                            objclsGetECTax.Units = Total_Usage_Units;
                            objclsGetECTax.EC = 0;
                            objGetECTax.objclsGetECTax = objclsGetECTax;
                            objGetECTax = GetECChargesTax(objGetECTax);
                            double calEC = objclsGetECTax.EC;

                            calEC = calEC * BillMonths;
                            objGetECTax = UpdateECSlab(BillMonths, TariffRank, objGetECTax);

                            // GetECChargesTax adds onto EC, so EC is cleared before each pass and
                            // this pass's charge times its months is added to the total.
                            dTotalEC = dTotalEC + calEC;

                            // Example with BM 3, the rank 1 date 1 month back and the rank 2 date
                            // 5 months back. Pass 1 bills 1 month, leaving 2 with MonthDiff 1.
                            // Pass 2 gets 5-1=4 months, bills min(4,2)=2 and stops, so EC = EC1 x
                            // 1 + EC2 x 2.
                            if (BMBillMonths > iMonthwiseBillDays)
                            {
                                BMBillMonths = BMBillMonths - iMonthwiseBillDays;
                                MonthDiff = MonthDiff + iMonthwiseBillDays;
                            }
                            else
                            {
                                Continue = false;
                            }
                        }
                        objclsGetECTax.EC = dTotalEC;
                    }
                    if (objclsGetECTax.NoofConn > 1)
                    {
                        // A per-connection EC of 100.5 on 3 connections yields 'Total EC = 100.5 x
                        // 3 = 301.5' and an EC of 301.5.
                        double totalEC = objclsGetECTax.EC * (objclsGetECTax.NoofConn);
                        objclsGetECTax.BulksupplyDetails = "Total EC = " + Convert.ToDouble(objclsGetECTax.EC.ToString("0##.##")) + " x " + objclsGetECTax.NoofConn + " = " + Convert.ToDouble(totalEC.ToString("0##.##"));
                        objclsGetECTax.EC = totalEC;
                    }

                    // Halves round away from zero: 1234.5 hundredths become 1235, giving 12.35.
                    objclsGetECTax.EC = Math.Round(objclsGetECTax.EC * 100, 0, MidpointRounding.AwayFromZero) / 100;
                    // The format-and-parse round trip keeps at most two decimals; padded leading
                    // zeros, as in 005, vanish when parsed.
                    objclsGetECTax.EC = Convert.ToDouble(objclsGetECTax.EC.ToString("0##.##"));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return objGetECTax;
        }
        /// <summary>
        /// Static function to get the number of months
        /// </summary>
        public static double NoofMonths(int Rank, string sReadingDate, int Daydiff)
        {
            // With Daydiff 1, the whole days to the tariff date are divided by 30.4375 and rounded
            // to whole months, so 61 days give 2.004 and then 2. Otherwise the days plus one are
            // divided by 30 without rounding, so 44 days give 1.5. The sign is dropped on return.
            DataTable dtRecentTariffdate = GetRecenttariffDate(Rank);

            string TariffDate = dtRecentTariffdate.Rows[0]["tariff_date"].ToString();
            double mNoofMonths = 0;
            try
            {
                double iNoofDays = getNoofDays(TariffDate, sReadingDate);

                if (Daydiff == 1)
                {
                    mNoofMonths = Convert.ToInt32(Convert.ToDateTime(TariffDate).Subtract(Convert.ToDateTime(sReadingDate)).Days / 30.4375);
                }
                else
                {
                    mNoofMonths = Convert.ToDouble((iNoofDays + 1) / 30);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return Math.Abs(mNoofMonths);
        }

        /// <summary>
        /// Runs get_tariffdate with the rank as tariff_year; every caller here reads the first row,
        /// so an empty result makes them throw.
        /// </summary>
        public static DataTable GetRecenttariffDate(int Rank)
        {
            try
            {
                PGSqlConnection objConnection = new PGSqlConnection(System.Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                NpgsqlCommand objSqlComm = new NpgsqlCommand("get_tariffdate");
                objSqlComm.Parameters.AddWithValue("tariff_year", Rank);
                DataTable DataTable = objConnection.FetchDataTable(objSqlComm);
                return DataTable;
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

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

        /// <summary>
        /// Adds onto EC rather than setting it, so EC must start at 0 for the result to be this
        /// tariff's charge alone. Rows are priced in the order returned. A minimum-amount row, or
        /// an ectype 2 row the units fit under, ends the walk.
        /// </summary>
        public static GetECTax GetECChargesTax(GetECTax objGetECTax)
        {
            clsGetECTax objclsGetECTax = objGetECTax.objclsGetECTax;
            try
            {
                // Client code 200 keeps raw units; other clients' units are rounded to three
                // decimals on the shared object, so 123.45678 becomes 123.457.
                if(objclsGetECTax.ClientCode == 200)
                {
                   objclsGetECTax.Units =  objclsGetECTax.Units;
                }
                else 
                {
                   objclsGetECTax.Units = (Math.Round(objclsGetECTax.Units, 3));
                }

                // The switch to 212 is written onto the object, so later calls with it start from
                // 212.
                if (objclsGetECTax.Units > 40 && objclsGetECTax.TariffCode == 110 && objclsGetECTax.ClientCode == 100)
                {
                    objclsGetECTax.TariffCode = 212;
                }

                DataTable dtECCharges = GetECCharges(objclsGetECTax.TariffCode, objclsGetECTax.TariffDate, objclsGetECTax.Units);
                double Units_Consumed = 0;

                Units_Consumed = objclsGetECTax.Units;
                foreach (DataRow dr in dtECCharges.Rows)
                {
                    Int32 ectype = Convert.ToInt32(dr["ectype"]);
                    double Max_Units = Convert.ToDouble(dr["tounits"]);
                    double From_Units = Convert.ToDouble(dr["fromunits"]);
                    double EC_Rate = Convert.ToDouble(dr["rate"]);
                    int sequence = Convert.ToInt32(dr["sequence"]);

                    // A null minimum reads as 0, which turns the minimum check off for that row.
                    double minimumAmnt = dr["minimumamnt"] is System.DBNull ? 0 : Convert.ToDouble(dr["minimumamnt"]);
                    // An ectype 2 row prices all units at one rate when they fit under its
                    // tounits; if they exceed it, nothing is added and the next row is tried.
                    if (ectype == 2)
                    {
                        // When a minimum amount applies, it is added to EC and ends the pricing.
                        if (minimumAmnt != 0 && Units_Consumed * EC_Rate < minimumAmnt)
                        {
                            objclsGetECTax.EC = objclsGetECTax.EC + Convert.ToDouble(minimumAmnt);
                            objclsGetECTax.ECDetails = "                 Minimum Amount : " + minimumAmnt + "\n";
                            break;
                        }
                        else if (Units_Consumed <= Max_Units)
                        {
                            // HT pays for the row's full tounits: 150 units on a 200-unit row at
                            // rate 5 give 1000 for HT and 750 otherwise.
                            if (objclsGetECTax.TariffCategory == "HT")
                            {
                                objclsGetECTax.EC = objclsGetECTax.EC + (Max_Units * EC_Rate);
                            }
                            else
                            {
                                objclsGetECTax.EC = objclsGetECTax.EC + ((Units_Consumed) * EC_Rate);
                            }
                            break;
                        }
                    }
                    else
                    {
                        if (minimumAmnt != 0 && Units_Consumed * EC_Rate < minimumAmnt)
                        {
                            objclsGetECTax.EC = objclsGetECTax.EC + Convert.ToDouble(minimumAmnt);
                            objclsGetECTax.ECDetails = "                 Minimum Amount : " + minimumAmnt + "\n";
                            break;
                        }
                        else
                        {
                            // Incremental slab of bounds fromunits to tounits: 0-100 holds 100 units
                            // and 101-200 another 100, so 250 units at rates 3, 5 and 7 give
                            // 300+500+350=1150. A tounits of 0 marks the open top slab.
                            double Slab_Units = From_Units == 0 ? Max_Units : Max_Units - From_Units + 1;
                            // A slab with a positive top that the remaining units exceed is filled
                            // completely; otherwise the remainder is priced here and no units are
                            // left for later rows.
                            if (Units_Consumed > Slab_Units && Max_Units > 0)
                            {
                                Units_Consumed = Units_Consumed - Slab_Units;
                                objclsGetECTax.EC = objclsGetECTax.EC + (Slab_Units * EC_Rate);
                            }
                            else
                            {
                                objclsGetECTax.EC = objclsGetECTax.EC + (Units_Consumed * EC_Rate);
                                Units_Consumed = 0;
                            }

                        }
                    }
                }

                objGetECTax.objclsGetECTax = objclsGetECTax;
                return objGetECTax;
            }

            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Moves each pending slab entry into lstECSlabDetailsTemp with its units and amount
        /// multiplied by BM and cut to two decimals, so 100 units worth 350 at BM 2 become 200 and
        /// 700. Emptying the source list stops the next pass from copying them again.
        /// </summary>
        public static GetECTax UpdateECSlab(double BM, int i, GetECTax objGetECTax)
        {
            try
            {

                foreach (var item in objGetECTax.lstECSlabDetails)
                {
                    double ECUnitsSlab = item.ECUnitsSlab * BM;
                    double ECSlabAmount = item.ECSlabAmount * BM;
                    int Sequence = item.Sequence;

                    ECUnitsSlab = Convert.ToDouble(ECUnitsSlab.ToString("0##.##"));
                    ECSlabAmount = Convert.ToDouble(ECSlabAmount.ToString("0##.##"));

                    objGetECTax.lstECSlabDetailsTemp.Add(new clsGetECTax
                    {
                        ECRateSlab = item.ECRateSlab,
                        ECUnitsSlab = ECUnitsSlab,
                        ECSlabAmount = ECSlabAmount,
                        Sequence = Sequence
                    });

                }
                objGetECTax.lstECSlabDetails.Clear();

                return objGetECTax;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sends the tariff date as year-month-day and the units as text formatted in the current
        /// culture.
        /// </summary>
        public static DataTable GetECCharges(int tariff_code, string TariffDate, double Units)
        {
            try
            {
                PGSqlConnection objConnection = new PGSqlConnection(System.Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                NpgsqlCommand objSqlComm = new NpgsqlCommand("billgeneration_get_ec_details");
                objSqlComm.Parameters.AddWithValue("tariffcode", tariff_code);
                objSqlComm.Parameters.AddWithValue("tariffdate", Convert.ToDateTime(TariffDate).ToString("yyyy-MM-dd"));
                objSqlComm.Parameters.AddWithValue("units", Convert.ToString(Units));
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
