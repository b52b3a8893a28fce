/*
 * Computes one tariff rebate for a bill from a rebate code, a rate read from PostgreSQL, and the
 * consumer's units and charges. CalcRebate looks up the rate, picks a formula by rebate code, and
 * checks a tariff-code range. It prorates the result by the share of the billing period covered by
 * the rebate window, scales it by the number of connections, and rounds to two decimals. Codes 1
 * and 6 write their amount into GOKforPrint and AdjforPrint instead of RebateforPrint. Code 6
 * prices units above 200 per BM through CalculateFreeLightSlab. All inputs and outputs travel on
 * one clsGetRebate object taken from the argument and returned with it.
 */
using System;
using ZALDENIX.PGSQL.DAL;
using System.Data;
using Npgsql;
using System.Configuration;

namespace ZALDENIX.CALCULATION
{
    public class GetRebate
    {
        public clsGetRebate objclsGetRebate;
       
        /// <summary>
        /// Rabate_code selects both the database rate row and the switch case. Codes with no case,
        /// such as 11, leave Rebate at 0 but still run the rounding and output steps.
        /// </summary>
        public GetRebate CalcRebate(int Rabate_code, GetRebate objGetRebate)
        {
            objclsGetRebate = objGetRebate.objclsGetRebate;
            double Rebate = 0, dRebaterate = 0, RebateforPrint = 0;
            double DaysBenificiary = 0, TotalDays = 0, AdjforPrint = 0;
            objclsGetRebate.RebateCode = Rabate_code;
            // This is the length of the billing period in days, from the previous reading date to
            // the current one. It is the denominator of every proration ratio below.
            DaysBenificiary = getNoofDays(objclsGetRebate.prevreadingdate, objclsGetRebate.sReadingDate);

            // Captured before the switch, because case 6 overwrites Units on the shared object.
            // Cases 7 to 10 use this captured figure.
            double totalunits = objclsGetRebate.Units;

            try
            {
                DataTable dt = GetRebateRate(Rabate_code);
                // Only the first row is read. With no row, the rate is 0, so every rate-based case
                // yields 0; case 6 does not use the rate.
                if (dt.Rows.Count > 0)
                {
                    dRebaterate = Convert.ToDouble(dt.Rows[0]["t_rebate_rate"]);
                    if (Rabate_code == 1 || Rabate_code == 6)
                    {
                        objclsGetRebate.sRebateName = "";
                    }
                    else
                        objclsGetRebate.sRebateName = Convert.ToString(dt.Rows[0]["t_rebate_name"]);
                }
                else
                {
                    dRebaterate = 0;
                    objclsGetRebate.sRebateName = "";
                }
                // This is the number of days the rebate is in force, measured between its start
                // and end dates.
                TotalDays = getNoofDays(objclsGetRebate.RebateStartDate, objclsGetRebate.RebateEndDate);

                switch (Rabate_code)
                {
                    case 1:
                        {
                            // Adding one day counts both ends of a rebate window that is shorter
                            // than the billing period. With a 30-day period and a 14-day window,
                            // the ratio becomes 15/30 and half the rebate is kept.
                            if (TotalDays < DaysBenificiary) TotalDays = TotalDays + 1;
                            // The amount here is EC minus units priced at the looked-up rate. Only
                            // GOKforPrint and Rebate receive it, so RebateforPrint stays 0 for
                            // code 1.
                            if (objclsGetRebate.TariffCode >= 511 && objclsGetRebate.TariffCode <= 522)
                            {
                                //rate calculation 

                                double Actualost = objclsGetRebate.Units * dRebaterate;
                                Rebate = objclsGetRebate.EC - Actualost;
                                Rebate = Rebate * (TotalDays / DaysBenificiary);
                                objclsGetRebate.GOKforPrint = Rebate;
                            }
                            break;
                        }
                    case 2:
                        {
                            if (TotalDays < DaysBenificiary) TotalDays = TotalDays + 1;
                            if (objclsGetRebate.TariffCode >= 211 && objclsGetRebate.TariffCode <= 222)
                            {
                                //rate calculation
                                Rebate = objclsGetRebate.Units * dRebaterate;
                                Rebate = Rebate * (TotalDays / DaysBenificiary);
                                RebateforPrint = Rebate;
                            }
                            break;
                        }
                    case 3:
                        {
                            // Unlike the other cases, the extra day is only added when the window
                            // is positive. A zero-length window therefore prorates to 0.
                            if (TotalDays < DaysBenificiary && TotalDays > 0) TotalDays = TotalDays + 1;
                            if (objclsGetRebate.TariffCode >= 211 && objclsGetRebate.TariffCode <= 222)
                            {
                                double Unit_Rebate = 0;
                                double txtUnits = objclsGetRebate.Units;
                                double txtBM = objclsGetRebate.BM;
                                // The cap of 50 applies per BM share, then is multiplied back. For
                                // example, with 600 units, BM 2 and rate 0.25, each share gives
                                // 75, which is capped to 50, for a total of 100. At rate 0.1 each
                                // share gives 30, for a total of 60.
                                if (txtBM > 1)
                                {
                                    Unit_Rebate = txtUnits / txtBM;
                                    Rebate = Unit_Rebate * Convert.ToDouble(dRebaterate);
                                    if (Rebate > 50)
                                    {
                                        Rebate = 50;
                                    }
                                    Rebate = Rebate * txtBM;
                                }
                                else
                                {
                                    Rebate = objclsGetRebate.Units * Convert.ToDouble(dRebaterate);
                                    if (Rebate > 50)
                                    {
                                        Rebate = 50;
                                    }
                                }
                                Rebate = Rebate * (TotalDays / DaysBenificiary);
                                RebateforPrint = Rebate;
                            }
                            break;
                        }
                    case 4:
                        {
                            if (TotalDays < DaysBenificiary) TotalDays = TotalDays + 1;
                            if (objclsGetRebate.TariffCode >= 311 && objclsGetRebate.TariffCode <= 322)
                            {
                                //rate calculation
                                Rebate = ((objclsGetRebate.FC * Convert.ToDouble(dRebaterate)) + (objclsGetRebate.EC * Convert.ToDouble(dRebaterate)));
                                Rebate = Rebate * (TotalDays / DaysBenificiary);
                                RebateforPrint = Rebate;
                            }
                            break;
                        }
                    case 5:
                        {
                            if (TotalDays < DaysBenificiary) TotalDays = TotalDays + 1;
                            if (objclsGetRebate.TariffCode >= 410 && objclsGetRebate.TariffCode <= 432)
                            {
                                //rate calculation
                                Rebate = objclsGetRebate.Units * Convert.ToDouble(dRebaterate);
                                Rebate = Rebate * (TotalDays / DaysBenificiary);
                                RebateforPrint = Rebate;
                            }
                            break;
                        }
                    case 6:
                        {
                            if (TotalDays < DaysBenificiary) TotalDays = TotalDays + 1;
                            if (objclsGetRebate.TariffCode >= 211 && objclsGetRebate.TariffCode <= 222)
                            {
                                double Rebate_onUnits = objclsGetRebate.Units;
                                double Units_fordecision = Rebate_onUnits;
                                // Units on the shared object is replaced by units per BM and stays
                                // changed after the call. For example, 500 units with BM 2 gives
                                // 250. That exceeds 200, so the cost of the 50 extra units per
                                // share, times BM, is subtracted from FC plus EC.
                                objclsGetRebate.Units = objclsGetRebate.Units / objclsGetRebate.BM;
                                if (objclsGetRebate.Units <= 200)
                                {
                                    Rebate = objclsGetRebate.FC + objclsGetRebate.EC;
                                }
                                else
                                {
                                    Units_fordecision = Rebate_onUnits / objclsGetRebate.BM;
                                    double Units_greterthan200 = Units_fordecision - 200;
                                    Rebate = objclsGetRebate.FC + objclsGetRebate.EC - CalculateFreeLightSlab(Units_greterthan200) * objclsGetRebate.BM; //Calculation for above 200
                                }
                                Rebate = Rebate * (TotalDays / DaysBenificiary);
                                // Code 6 reports its amount through AdjforPrint, which is rounded
                                // further below.
                                objclsGetRebate.AdjforPrint = Rebate;
                            }
                            break;
                        }
                    case 7:
                        {
                            if (TotalDays < DaysBenificiary) TotalDays = TotalDays + 1;
                            // Codes 7 to 10 have no tariff-range check. Each replaces the database
                            // name with a fixed voltage label.
                            objclsGetRebate.sRebateName = ("33 KV- High Voltage");
                            Rebate = totalunits * Convert.ToDouble(dRebaterate);
                            Rebate = Rebate * (TotalDays / DaysBenificiary);
                            RebateforPrint = Rebate;
                            break;
                        }
                    case 8:
                        {
                            if (TotalDays < DaysBenificiary) TotalDays = TotalDays + 1;
                            objclsGetRebate.sRebateName = ("110 KV- High Voltage");
                            Rebate = totalunits * Convert.ToDouble(dRebaterate);
                            Rebate = Rebate * (TotalDays / DaysBenificiary);
                            RebateforPrint = Rebate;
                            break;
                        }
                    case 9:
                        {
                            if (TotalDays < DaysBenificiary) TotalDays = TotalDays + 1;
                            objclsGetRebate.sRebateName = ("220 KV- High Voltage");
                            Rebate = totalunits * Convert.ToDouble(dRebaterate);
                            Rebate = Rebate * (TotalDays / DaysBenificiary);
                            RebateforPrint = Rebate;
                            break;
                        }
                    case 10:
                        {
                            if (TotalDays < DaysBenificiary) TotalDays = TotalDays + 1;
                            objclsGetRebate.sRebateName = ("66 KV- High Voltage");
                            Rebate = totalunits * Convert.ToDouble(dRebaterate);
                            Rebate = Rebate * (TotalDays / DaysBenificiary);
                            RebateforPrint = Rebate;
                            break;
                        }
                    case 12:
                        {
                            if (TotalDays < DaysBenificiary) TotalDays = TotalDays + 1;
                            if (objclsGetRebate.TariffCode >= 500 && objclsGetRebate.TariffCode <= 600)
                            {
                                double Units_fordecision = 0;
                                double txtUnits = objclsGetRebate.Units;
                                double txtBM = objclsGetRebate.BM;
                                // With BM above 1, dividing by BM and multiplying back gives units
                                // times rate, the same as the other branch apart from
                                // floating-point rounding.
                                if (txtBM > 1)
                                {
                                    Units_fordecision = txtUnits / objclsGetRebate.BM;
                                    Rebate = Units_fordecision * Convert.ToDouble(dRebaterate);
                                    Rebate = Rebate * txtBM;
                                }
                                else
                                {
                                    Rebate = objclsGetRebate.Units * Convert.ToDouble(dRebaterate);
                                }

                                Rebate = Rebate * (TotalDays / DaysBenificiary);
                                RebateforPrint = Rebate;
                            }
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

                
               

                // Single_Rebate is the per-connection amount rounded to two decimals. The total
                // multiplies the unrounded amount and is rounded separately. For example, 12.5
                // across 3 connections gives Single_Rebate 12.5, RebateDetails "12.5 x 3", and
                // Rebate 37.5. RebateforPrint is scaled the same way; AdjforPrint and GOKforPrint
                // are not scaled by NoofConn.
                if (objclsGetRebate.NoofConn > 1)
                {
                    objclsGetRebate.Single_Rebate = Rebate;
                    objclsGetRebate.Single_Rebate = Math.Round(objclsGetRebate.Single_Rebate * 100, 0, MidpointRounding.AwayFromZero) / 100;
                    objclsGetRebate.Single_Rebate = Convert.ToDouble((objclsGetRebate.Single_Rebate).ToString("0##.##"));
                    Rebate = Rebate * objclsGetRebate.NoofConn;
                    objclsGetRebate.RebateDetails = Convert.ToDouble((objclsGetRebate.Single_Rebate).ToString("0##.##")) + " x " + objclsGetRebate.NoofConn;
                    Rebate = Math.Round(Rebate * 100, 0, MidpointRounding.AwayFromZero) / 100;
                    Rebate = Convert.ToDouble((Rebate).ToString("0##.##"));
                    RebateforPrint = Math.Round(RebateforPrint * objclsGetRebate.NoofConn * 100, 0, MidpointRounding.AwayFromZero) / 100;
                    RebateforPrint = Convert.ToDouble((RebateforPrint).ToString("0##.##"));
                }
                else
                {
                    // Rounding happens twice: first to cents with halves away from zero, then
                    // through the "0##.##" string round trip.
                    Rebate = Math.Round(Rebate * 100, 0, MidpointRounding.AwayFromZero) / 100;
                    Rebate = Convert.ToDouble((Rebate).ToString("0##.##"));
                    objclsGetRebate.Single_Rebate = Rebate;
                    RebateforPrint = Math.Round(RebateforPrint * 100, 0, MidpointRounding.AwayFromZero) / 100;
                    RebateforPrint = Convert.ToDouble((RebateforPrint).ToString("0##.##"));
                }
                // AdjforPrint is rounded even when this call left it untouched, so any value it
                // carried in also comes back rounded to cents.
                AdjforPrint = objclsGetRebate.AdjforPrint;
                AdjforPrint = Math.Round(AdjforPrint * 100, 0, MidpointRounding.AwayFromZero) / 100;
                AdjforPrint = Convert.ToDouble((AdjforPrint).ToString("0##.##"));
                objclsGetRebate.AdjforPrint = AdjforPrint;
                objclsGetRebate.Rebate = Rebate;
                objclsGetRebate.RebateforPrint = RebateforPrint;
                objclsGetRebate.dRebateRate = dRebaterate;
                objclsGetRebate.sRebateName = objclsGetRebate.sRebateName;
                objGetRebate.objclsGetRebate = objclsGetRebate;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return objGetRebate;
        }

        /// <summary>
        /// Runs the get_rebate_rate command with the rebate code. The connection is built from the
        /// pgSQLPassword app setting and the name "pgSqlSlave". The caller reads the columns
        /// t_rebate_rate and t_rebate_name from the first row.
        /// </summary>
        private DataTable GetRebateRate(int rabate_code)
        {
            try
            {
                DataTable dt = new DataTable();
                PGSqlConnection slavedb = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                NpgsqlCommand objNpgsqlCommand = new NpgsqlCommand("get_rebate_rate");
                objNpgsqlCommand.Parameters.AddWithValue("rebate_code", rabate_code);
                dt = slavedb.FetchDataTable(objNpgsqlCommand);
             
               
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// The strings are parsed with the current culture, and a null string gives
        /// DateTime.MinValue. TotalDays keeps fractions when the dates carry times, and is negative
        /// when the end date falls before the start.
        /// </summary>
        private static double getNoofDays(String prevreadingdate, String sReadingDate)
        {
            try
            {
                DateTime startdate = Convert.ToDateTime(prevreadingdate);
                DateTime enddate = Convert.ToDateTime(sReadingDate);

                TimeSpan t1 = enddate - startdate;
                double noOfDays = t1.TotalDays;
                return noOfDays;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Prices a unit count against two slabs read from sp_freelightslab; when several rows come
        /// back, the last one wins. With slabs of 30 at 1.0 and 70 at 2.0, 50 units cost 30 + 20 ×
        /// 2 = 70. At 150 units the cost stops at 30 + 140 = 170, and the remaining 50 add nothing.
        /// </summary>
        public double CalculateFreeLightSlab(double Units)
        {
            double Hload = 0;
            int Units_Upto1 = 0, Units_Upto2 = 0;
            double Units_Charge1 = 0, Units_Charge2 = 0;
            try
            {
                PGSqlConnection slavedb = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                NpgsqlCommand objNpgsqlCommand = new NpgsqlCommand("sp_freelightslab");
                DataTable dt = slavedb.FetchDataTable(objNpgsqlCommand);
                
                
                foreach (DataRow dr in dt.Rows)
                {
                    Units_Upto1 = Convert.ToInt32(dr["FL_SLAB1"]);
                    Units_Charge1 = Convert.ToDouble(dr["FL_RATE1"]);
                    Units_Upto2 = Convert.ToInt32(dr["FL_SLAB2"]);
                    Units_Charge2 = Convert.ToDouble(dr["FL_RATE2"]);
                }
                // If the table is empty, both slabs and both rates stay 0, so any positive unit
                // count prices to 0.
                if (Units <= Units_Upto1)
                {
                    Hload += (Units * Units_Charge1);
                    return Hload;
                }
                else
                {
                    Hload += (Units_Upto1 * Units_Charge1);
                    Units -= Units_Upto1;
                    if (Units <= Units_Upto2 && Units > 0)
                    {
                        Hload += Units * Units_Charge2;
                        return Hload;
                    }
                    else if (Units > 0)
                    {
                        Hload += (Units_Upto2 * Units_Charge2);
                        Units -= Units_Upto2;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return Hload;
        }
    }
    /// <summary>
    /// This is the input and output record for CalcRebate. The caller fills in units, BM, EC, FC,
    /// the tariff code, the reading dates, the rebate window dates and NoofConn. CalcRebate fills
    /// in the rebate amounts, the rate, the name and RebateDetails. RebateDetails starts as an
    /// empty string and is only set for multiple connections.
    /// </summary>
    public class clsGetRebate
    {
        public double BM { get; set; }
        public double EC { get; set; }
        public double FC { get; set; }
        public double Rebate { get; set; }
        public string RebateDetails { get; set; } = "";
        public double Units { get; set; }
        public string prevreadingdate { get; set; }
        public string sReadingDate { get; set; }
        public int TariffCode { get; set; }
        public int RebateCode { get; set; }
        public string sRebateName { get; set; }
        public string RebateStartDate { get; set; }
        public string RebateEndDate { get; set; }
        public double RebateforPrint { get; set; }
        public double AdjforPrint { get; set; }
        public double GOKforPrint { get; set; }
        public double dRebateRate { get; set; }
        public int NoofConn { get; set; }
        public double Single_Rebate { get; set; }
    }
}
