/*
 * Works out the FAC amount for one bill. CaluclateFAC first turns the meter status, average units,
 * meter constant and connection count into billable units, then adjusts them for wheeled, open
 * access, assessed, sub-meter and net-metering energy. It spreads those units evenly over the
 * billing months and walks FAC periods by increasing rank. For each period, GetRecentFACDate and
 * NoofMonthsFAC count the months it covers up to the reading date, and GetFACCharge looks up the
 * rate and writes that slice's units, rate and amount onto the shared clsGetFAC. Each slice is
 * added to FAC, to a '~'-separated billing string and to lstFACDetails, and the total is rounded
 * to cents and multiplied back up for grouped connections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZALDENIX.PGSQL.DAL;
using Npgsql;
using System.Data;
using System.Configuration;

namespace ZALDENIX.CALCULATION
{
    /// <summary>
    /// Carries the inputs and results of one FAC calculation; CaluclateFAC overwrites several
    /// inputs while it works, notably Units, TariffCode and MCUnits, so a caller reading them
    /// afterwards sees the adjusted values.
    /// </summary>
    public class clsGetFAC
    {
        public string sReadingDate { get; set; }

        public int Daydiff { get; set; }

        /// <summary>
        /// Number of billing months; CaluclateFAC divides by it, so it must be nonzero for the
        /// per-month unit figures to be finite.
        /// </summary>
        public double BM { get; set; }

        public int TariffCode { get; set; }

        /// <summary>
        /// Read as the raw meter figure on entry and replaced by the billable units on return.
        /// </summary>
        public double Units { get; set; }

        /// <summary>
        /// Status codes are compared as strings: "2", "7", "35" and "37" bill on the average plus
        /// MCUnits, "1", "15" and "34" on the average alone, and any other code on the meter
        /// reading times MeterConstant.
        /// </summary>
        public string sCurMnthMeterStatus { get; set; }

        public double AverageUnits { get; set; }

        public double MCUnits { get; set; }

        public double MeterConstant { get; set; }

        public int NoofConn { get; set; }

        public string prevreadingdate { get; set; }

        public double AssessedUnits { get; set; }

        public double dTODMorningBillConsp { get; set; }

        public double dTODNormalBillConsp { get; set; }

        public double dTODOnBillConsp { get; set; }

        public double dTODOffBillConsp { get; set; }

        public decimal dTotalWheeledEnergy { get; set; }

        public double dOpenAccessConsumed { get; set; }

        public double WheeledUnits { get; set; }

        public double dNetConsumptionSecondary { get; set; }

        public double dNetConsumption { get; set; }

        public decimal dSubMeterConsumption { get; set; }

        public double dNetGeneration { get; set; }

        /// <summary>
        /// dFACUnits, dFACRate and dFACAmount hold the most recent slice written by GetFACCharge
        /// and are overwritten on each call.
        /// </summary>
        public double dFACUnits { get; set; }

        public double dFACRate { get; set; } =0;

        public double dFACAmount { get; set; }=0;

        /// <summary>
        /// CaluclateFAC adds each slice to whatever value this holds on entry, then rounds the
        /// total to two decimals.
        /// </summary>
        public double FAC { get; set; }

        public string FACDetails { get; set; } = "";

        /// <summary>
        /// Rebuilt by CaluclateFAC as "units~rate~amount~date;" entries, one per FAC slice.
        /// </summary>
        public StringBuilder sbFac_BillingDetails { get; set; }

        /// <summary>
        /// When 1, the billable units are capped at the raw Units value given on entry.
        /// </summary>
        public int GJ_is_eligible { get; set; }

        public int ClientCode { get; set; }
    }

    public class GetFAC
    {
        /// <summary>
        /// Working object shared with the caller; CaluclateFAC takes it from the GetFAC passed in
        /// and writes it back there.
        /// </summary>
        public clsGetFAC objclsGetFAC;

        List<clsGetFAC> _lstFACSlabDetailsTemp = new List<clsGetFAC>();

        public List<clsGetFAC> lstFACSlabDetailsTemp
        {
            get
            {
                return _lstFACSlabDetailsTemp;
            }
            set
            {
                _lstFACSlabDetailsTemp = value;
            }
        }

        /// <summary>
        /// Receives one record per charged FAC slice; CaluclateFAC appends to the list of the
        /// GetFAC passed in and never clears it.
        /// </summary>
        List<clsGetFAC> _lstFACDetails = new List<clsGetFAC>();

        public List<clsGetFAC> lstFACDetails
        {
            get
            {
                return _lstFACDetails;
            }
            set
            {
                _lstFACDetails = value;
            }
        }

        /// <summary>
        /// Mutates and returns the GetFAC passed in, whose objclsGetFAC must be set; FAC is charged
        /// only when the units are still above zero after the status-based derivation and the
        /// GJ_is_eligible and connection adjustments.
        /// </summary>
        public GetFAC CaluclateFAC(GetFAC objGetFAC)
        {
            objclsGetFAC = objGetFAC.objclsGetFAC;
            try
            {
                int iTariffCode = objclsGetFAC.TariffCode;
                double dNoofMonths = 0;
                double dFinalDiffMnths = 0;
                string sBillingDetails = "";
                // Months still to be charged; this shrinks as each FAC period is charged.
                double dFinalTransBM = objclsGetFAC.BM; //dFinalTransBM
                int Rank = 0;
                string sPreviousDate = "";
                // Holds months already charged by earlier slices, which are subtracted from each
                // later period's month count.
                double dOldFACUnits = 0;
                // Example: 90 units over a BM of 2 is 45 a month, above 40, so tariff 110 for
                // client 100 is looked up as 212 for the rest of the calculation.
                if (objclsGetFAC.Units / objclsGetFAC.BM > 40 && iTariffCode == 110 && objclsGetFAC.ClientCode == 100)
                {
                    objclsGetFAC.TariffCode = 212;
                }

                string CurMnthMeterStatus = objclsGetFAC.sCurMnthMeterStatus;
                // Raw units are kept for the GJ_is_eligible cap below.
                double dOldUnits = objclsGetFAC.Units;
                //period should consider only if it is complete month
                if (CurMnthMeterStatus.Equals("2") || CurMnthMeterStatus.Equals("7") || CurMnthMeterStatus.Equals("35") || CurMnthMeterStatus.Equals("37"))
                {
                    //abstarct
                    objclsGetFAC.Units = Math.Round((objclsGetFAC.AverageUnits * objclsGetFAC.BM) + objclsGetFAC.MCUnits);
                }
                //normal
                else if (CurMnthMeterStatus.Equals("1") || CurMnthMeterStatus.Equals("15") || CurMnthMeterStatus.Equals("34"))
                {
                    // Math.Round without a mode rounds halves to even; e.g. an average of 120 over
                    // a BM of 2 gives 240, and MCUnits is zeroed.
                    objclsGetFAC.Units = Math.Round((objclsGetFAC.AverageUnits * objclsGetFAC.BM));
                    objclsGetFAC.MCUnits = 0;
                }
                else
                {
                    // Example: a reading of 100 with MeterConstant 2 and MCUnits 10 gives 210.
                    objclsGetFAC.Units = (objclsGetFAC.Units * objclsGetFAC.MeterConstant) + objclsGetFAC.MCUnits;
                }


                if (objclsGetFAC.GJ_is_eligible == 1)
                {
                    // Keeps the smaller of the derived and raw units, e.g. derived 250 against raw
                    // 200 leaves 200.
                    if (objclsGetFAC.Units >= dOldUnits)
                    {
                        objclsGetFAC.Units = dOldUnits;
                    }
                    else
                    {
                        objclsGetFAC.Units = objclsGetFAC.Units;
                    }
                }

                //gp
                if (objclsGetFAC.NoofConn > 1)
                {
                    // Units become per-connection figures here; the FAC is multiplied by NoofConn
                    // again near the end.
                    objclsGetFAC.Units = objclsGetFAC.Units / objclsGetFAC.NoofConn;
                }

                if (objclsGetFAC.sCurMnthMeterStatus.Equals("2") || objclsGetFAC.sCurMnthMeterStatus.Equals("7") || objclsGetFAC.sCurMnthMeterStatus.Equals("1") || objclsGetFAC.sCurMnthMeterStatus.Equals("15"))
                {
                    // These statuses take the period as exactly one month before the reading date;
                    // the others use the stored previous reading date, which must then parse as a
                    // date for the loop below.
                    sPreviousDate = Convert.ToString(Convert.ToDateTime(objclsGetFAC.sReadingDate).AddMonths(-1));
                }
                else
                {
                    sPreviousDate = objclsGetFAC.prevreadingdate;
                }


                double noofdays = getNoofDays(sPreviousDate, objclsGetFAC.sReadingDate); //Reading Days


                if (objclsGetFAC.Units > 0)
                {                    
                    //deduct wheeled energy from final bill energy
                    if (objclsGetFAC.dTotalWheeledEnergy > 0)
                    {
                        // Wheeled energy larger than the units sets them to zero instead of going
                        // negative.
                        if (objclsGetFAC.dTotalWheeledEnergy > Convert.ToDecimal(objclsGetFAC.Units))
                        {
                            objclsGetFAC.Units = 0;
                        }
                        else
                        {
                            objclsGetFAC.Units = objclsGetFAC.Units - Convert.ToDouble(objclsGetFAC.dTotalWheeledEnergy);
                            // WheeledUnits records the units left after the deduction.
                            objclsGetFAC.WheeledUnits = objclsGetFAC.Units;
                        }
                    }

                    //open access consumed units replace final bill energy
                    if (objclsGetFAC.dOpenAccessConsumed > 0 && objclsGetFAC.ClientCode == 100)
                    {
                        // The four TOD consumption parts replace the total rather than adding to
                        // it, so the wheeled, meter-status and connection adjustments above do not
                        // carry into it.
                        objclsGetFAC.Units = objclsGetFAC.dTODMorningBillConsp + objclsGetFAC.dTODNormalBillConsp + objclsGetFAC.dTODOnBillConsp + objclsGetFAC.dTODOffBillConsp;
                    }
                    //add assessed units in final bill energy
                    if (objclsGetFAC.AssessedUnits > 0)
                    {
                        objclsGetFAC.Units = objclsGetFAC.Units + Convert.ToDouble(objclsGetFAC.AssessedUnits);
                    }
                    //deduct submeter consumption from final bill energy
                    if (objclsGetFAC.dSubMeterConsumption != 0)
                    {
                        objclsGetFAC.Units = objclsGetFAC.Units - Convert.ToDouble(objclsGetFAC.dSubMeterConsumption);
                    }
                    //add net consumption in final bill energy in case of self generated as secondary consumer
                    if (objclsGetFAC.dNetConsumptionSecondary > 0)
                    {
                        // Together with the next line this adds 1.03 times the secondary net
                        // consumption, e.g. 500 units with 1000 secondary becomes 530 and then
                        // 1530.
                        objclsGetFAC.Units = ((objclsGetFAC.dNetConsumptionSecondary * 0.03) + objclsGetFAC.Units); //Total DISCOM Losses in Net Generation Self Consumption
                        objclsGetFAC.Units = objclsGetFAC.dNetConsumptionSecondary + objclsGetFAC.Units;
                    }
                    //deduct net generation from final bill energy
                    if (objclsGetFAC.dNetGeneration > 0 && objclsGetFAC.dSubMeterConsumption == 0)
                    {
                        // Without a sub-meter, generation is deducted only when net consumption
                        // exceeds it; otherwise the units drop to 0.
                        if (objclsGetFAC.dNetConsumption > objclsGetFAC.dNetGeneration)
                        {
                            objclsGetFAC.Units = objclsGetFAC.Units - Convert.ToDouble(objclsGetFAC.dNetGeneration);
                        }
                        else
                        {
                            objclsGetFAC.Units = 0;
                        }
                    }
                    else if (objclsGetFAC.dNetGeneration > 0 && objclsGetFAC.dSubMeterConsumption != 0)
                    {
                        // With a sub-meter, the current units count toward the comparison, and the
                        // units stay unchanged when generation is not exceeded.
                        if ((objclsGetFAC.dNetConsumption + objclsGetFAC.Units) > objclsGetFAC.dNetGeneration)
                        {
                            objclsGetFAC.Units = objclsGetFAC.Units - Convert.ToDouble(objclsGetFAC.dNetGeneration);
                        }
                    }
                    // Clamps the result of the deductions so that no negative energy is charged.
                    if (objclsGetFAC.Units < 0)
                    {
                        objclsGetFAC.Units = 0;
                    }
                   
                    bool bLoopFlag = true;
                    string sFacSequence = "";

                    string sGetRecentFACDate = "";
                    
                    // Units are spread evenly over the original billing months; each FAC slice
                    // charges this figure times its months.
                    double dUnitsPerMonth = objclsGetFAC.Units / dFinalTransBM;

                    // Walks FAC periods by rank from 0 until the billing months are used up or no
                    // period comes back. Example: 600 units over a BM of 2 is 300 a month; a
                    // rank-0 period 1 month back charges 1 month (300 units) and leaves 1; a
                    // rank-1 period 3 months back counts 3 − 1 = 2, is capped at the 1 left,
                    // charges 300 units and ends the loop.
                    while (bLoopFlag)
                    {
                        if (sFacSequence == "")
                        {
                            sFacSequence = Convert.ToString(Convert.ToDateTime(objclsGetFAC.sReadingDate));
                        }
                        DateTime prevreadingdate;
                        prevreadingdate = Convert.ToDateTime(sPreviousDate);
                        // An empty string means no period exists at this rank and ends the loop.
                        sGetRecentFACDate = GetRecentFACDate(Rank);
                        if (sGetRecentFACDate != "")
                        {
                            DateTime FACDate = Convert.ToDateTime(sGetRecentFACDate);
                            if (prevreadingdate > FACDate)
                            {
                                sFacSequence = Convert.ToString(Convert.ToDateTime(objclsGetFAC.sReadingDate));
                                sGetRecentFACDate = Convert.ToString(Convert.ToDateTime(sGetRecentFACDate));
                            }                            
                            // Months from this period's start to the reading date, less months
                            // already charged; a result of 0 charges nothing and moves on to the
                            // next rank without using up any billing months.
                            dNoofMonths = NoofMonthsFAC(Rank, objclsGetFAC.sReadingDate, objclsGetFAC.Daydiff) - dOldFACUnits;

                            // Caps the slice at the months still unbilled.
                            if (dNoofMonths < dFinalTransBM)
                            {
                                dFinalDiffMnths = dNoofMonths;
                            }
                            else
                            {
                                dFinalDiffMnths = dFinalTransBM;
                            }                                                                                               

                            double dFACCharge = GetFACCharge(sGetRecentFACDate, dUnitsPerMonth, dFinalDiffMnths,objclsGetFAC);
                            objclsGetFAC.FAC = objclsGetFAC.FAC + dFACCharge;

                            // Each slice is recorded with the reading date as its sequence tag,
                            // both in this string and in lstFACDetails.
                            sBillingDetails = sBillingDetails + objclsGetFAC.dFACUnits + "~" + objclsGetFAC.dFACRate + "~" + objclsGetFAC.dFACAmount + "~" + sFacSequence + ";";
                            objGetFAC.lstFACDetails.Add(new clsGetFAC
                            {
                                dFACUnits = objclsGetFAC.dFACUnits,
                                dFACRate = objclsGetFAC.dFACRate,
                                dFACAmount = objclsGetFAC.dFACAmount,
                                sReadingDate = sFacSequence
                            });

                            // Charging continues only while months remain after this slice; when
                            // the period covers the rest, the loop stops.
                            if (dFinalTransBM > dNoofMonths)
                            {
                                dFinalTransBM = dFinalTransBM - dNoofMonths;
                                dOldFACUnits = dOldFACUnits + dNoofMonths;
                            }
                            else
                            {
                                bLoopFlag = false;
                            }                            
                            Rank = Rank + 1;
                        }
                        else
                        {
                            bLoopFlag = false;
                        }
                    } 
                }
                else
                {
                    
                    // Non-positive units give no FAC, but one record is still appended carrying
                    // whatever slice values the object already holds.
                    objclsGetFAC.FAC = 0;
                    objclsGetFAC.FACDetails = "";
                    sBillingDetails = objclsGetFAC.dFACUnits + "~" + objclsGetFAC.dFACRate + "~" + objclsGetFAC.dFACAmount + "~" + objclsGetFAC.sReadingDate + ";";
                    objGetFAC.lstFACDetails.Add(new clsGetFAC
                    {
                        dFACUnits = objclsGetFAC.dFACUnits,
                        dFACRate = objclsGetFAC.dFACRate,
                        dFACAmount = objclsGetFAC.dFACAmount
                    });
                }

                // A fresh builder is created on each call, so details from an earlier run are not
                // carried over.
                objclsGetFAC.sbFac_BillingDetails = new StringBuilder();
                if (sBillingDetails.Trim().Length > 0)
                {
                    objclsGetFAC.sbFac_BillingDetails.Append(sBillingDetails.Trim());
                }

                //group connections
                if (objclsGetFAC.NoofConn > 1)
                {
                    // Example: 12.34 per connection for 3 connections gives 37.02, and FACDetails
                    // reads "Total FAC = 12.34 x 3".
                    double fTotalFAC = Convert.ToDouble(objclsGetFAC.FAC.ToString("0##.##")) * objclsGetFAC.NoofConn;
                    fTotalFAC = Math.Round((fTotalFAC * 100), 0, MidpointRounding.AwayFromZero) / 100;
                    fTotalFAC = Convert.ToDouble(fTotalFAC.ToString("0##.##"));
                    objclsGetFAC.FACDetails = "Total FAC = " + Convert.ToDouble(objclsGetFAC.FAC.ToString("0##.##")) + " x " + objclsGetFAC.NoofConn;
                    objclsGetFAC.FAC = fTotalFAC;
                }

                objclsGetFAC.Units = objclsGetFAC.Units;
                // Rounds to cents with halves away from zero, e.g. 10.125 becomes 10.13, then
                // passes the value through the two-decimal format.
                objclsGetFAC.FAC = Math.Round((objclsGetFAC.FAC * 100), 0, MidpointRounding.AwayFromZero) / 100;
                objclsGetFAC.FAC = Convert.ToDouble(objclsGetFAC.FAC.ToString("0##.##"));
                
                // Writes the working object back and returns the same GetFAC that was passed in.
                objGetFAC.objclsGetFAC = objclsGetFAC;
                return objGetFAC;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Charges one slice by looking up the FAC rate for the period date, the current TariffCode
        /// and the reading date, and sets dFACRate, dFACAmount and dFACUnits on the given object.
        /// Example: a rate of 0.5 with 300 units a month over 1 month gives 300 units and an amount
        /// of 150.
        /// </summary>
        public double GetFACCharge(string FACDate, double UnitsPerMonth, double dPartialMonths, clsGetFAC objclsGetFAC)
        {
            try
            {
                DataTable dt = GetFACCharges(FACDate, objclsGetFAC.TariffCode, objclsGetFAC.sReadingDate);
                // Reset first so that a lookup with no rows reports zero units, rate and amount.
                objclsGetFAC.dFACRate = 0;
                objclsGetFAC.dFACAmount = 0;
                objclsGetFAC.dFACUnits = 0;
                foreach (DataRow item in dt.Rows)
                {
                    objclsGetFAC.dFACRate = Convert.ToDouble(item["FAC_amount"]);
                    // If several rows come back, the last row's rate wins. If none come back, the
                    // amount is 0.
                    objclsGetFAC.dFACAmount = objclsGetFAC.dFACRate * UnitsPerMonth * dPartialMonths;
                    objclsGetFAC.dFACUnits = UnitsPerMonth * dPartialMonths;
                }
                return objclsGetFAC.dFACAmount;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the whole months between the FAC period at this rank and the reading date, or 0
        /// when no period exists. Days are divided by 30.4375 (365.25/12), rounded to the nearest
        /// whole number with halves to even, and made positive so the order of the dates does not
        /// matter; e.g. 45 days gives 1.48, so 1 month.
        /// </summary>
        public static double NoofMonthsFAC(int Rank, string sReadingDate, int Daydiff)
        {
            string sGetRecentFACDate = GetRecentFACDate(Rank);
            double result = 0;
            try
            {
                if (sGetRecentFACDate != "")
                {
                    double noofdays = getNoofDays(sGetRecentFACDate, sReadingDate);
                    result = Convert.ToInt32(Convert.ToDateTime(sGetRecentFACDate).Subtract(Convert.ToDateTime(sReadingDate)).Days / (365.25 / 12));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return Math.Abs(result);

        }

        /// <summary>
        /// Returns the fac_from_date of the last row returned for this rank, or an empty string
        /// when no row comes back; callers treat the empty string as the end of the FAC periods.
        /// </summary>
        public static string GetRecentFACDate(int Rank)
        {
            string result = "";
            try
            {
                DataTable dt = GetRecentFACDateBL(Rank);
                foreach (DataRow item in dt.Rows)
                {
                    result = Convert.ToString(item["fac_from_date"]);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Returns the fractional days from the first date to the second, negative when the second
        /// is earlier; both strings must parse as dates.
        /// </summary>
        private static double getNoofDays(string prevreadingdate, string sReadingDate)
        {
            try
            {
                DateTime sDate = Convert.ToDateTime(prevreadingdate);
                DateTime eDate = Convert.ToDateTime(sReadingDate);
                TimeSpan t = eDate - sDate;
                double noofdays = t.TotalDays;
                return noofdays;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs get_facdate with the rank as its only parameter, through the DAL connection built
        /// from the pgSQLPassword app setting and the pgSqlSlave name, and returns the fetched
        /// rows.
        /// </summary>
        public static DataTable GetRecentFACDateBL(int Rank)
        {
            try
            {
                PGSqlConnection dbConnection = new PGSqlConnection((Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"])), "pgSqlSlave");
                NpgsqlCommand command = new NpgsqlCommand("get_facdate");
                command.Parameters.AddWithValue("rank", Rank);
                DataTable dt = dbConnection.FetchDataTable(command);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Normalises the FAC date to yyyy-MM-dd before passing it to sp_getfacdetails, while the
        /// reading date is passed as the caller's string; an unparsable FAC date throws before any
        /// query runs.
        /// </summary>
        public DataTable GetFACCharges(string FACDate, int tariffcode, string sReadingDate)
        {
            try
            {
                DateTime dt = Convert.ToDateTime(FACDate);
                FACDate = (Convert.ToDateTime(FACDate)).ToString("yyyy-MM-dd");
                PGSqlConnection dbConnection = new PGSqlConnection((Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"])), "pgSqlSlave");
                NpgsqlCommand command = new NpgsqlCommand("sp_getfacdetails");
                command.Parameters.AddWithValue("fac_date", FACDate);
                command.Parameters.AddWithValue("tariffcode", tariffcode);
                command.Parameters.AddWithValue("sreadingdate", sReadingDate);
                DataTable facchargesdt = dbConnection.FetchDataTable(command);
                return facchargesdt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
