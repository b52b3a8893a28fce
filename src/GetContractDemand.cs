/*
 * Builds a charge total FC for one account from its load rows between the previous and current
 * reading dates. CaluclateContractDemand fetches those rows and settles dContractKVALoad for each,
 * then looks up a tariff date and rate slabs and adds that row's charge, times its BM, into FC.
 * All state travels in one GetContractDemand object. Its objclsGetContractDemand carries inputs
 * and running totals, lstFCSlabDetails holds the current row's slab lines and lstFCSlabDetailsTemp
 * collects the BM-scaled lines of every row. Each database helper builds a new connection object
 * and returns a DataTable.
 */
using ZALDENIX.PGSQL.DAL;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;

namespace ZALDENIX.CALCULATION
{
    public class GetContractDemand
    {
        /// <summary>
        /// Collects the BM-scaled copies of slab lines for every load row. UpdateFCSlab appends to
        /// it and nothing here clears it, so lines from all rows pile up in it.
        /// </summary>
        public List<clsGetContractDemand> lstFCSlabDetailsTemp { get; set; } = new List<clsGetContractDemand>();
        /// <summary>
        /// Holds the raw slab lines for the load row being processed. UpdateFCSlab clears it at the
        /// end of each row, so the next row starts from an empty list.
        /// </summary>
        public List<clsGetContractDemand> lstFCSlabDetails { get; set; } = new List<clsGetContractDemand>();
        /// <summary>
        /// Carries both the inputs (account, dates, client code, BM) and the running results
        /// (TempFC, TempLoadChangeFC, FC, dBMDCalcRate) from call to call. It must be set before
        /// CaluclateContractDemand runs.
        /// </summary>
        public clsGetContractDemand objclsGetContractDemand;
        /// <summary>
        /// FC is reset to zero first, but TempLoadChangeFC is not, so the caller must start it at
        /// zero. With no load rows the loop is skipped and FC stays 0. Each row replaces FC with
        /// the running sum, so after the loop FC holds the total of every row's slab charge times
        /// its BM.
        /// </summary>
        public GetContractDemand CaluclateContractDemand(GetContractDemand objGetContractDemand)
        {
            clsGetContractDemand objGetFC = objGetContractDemand.objclsGetContractDemand;
            objGetFC.FC = 0;

            try
            {
                double NoofMonths = GetContractDemand.NoofMonths(1, objGetFC.sReadingDate, objGetFC.Daydiff);

                double BM = objGetFC.BM;

                string Category = "";


                DataTable loaddetails = GetLoadSlab(objGetFC.AccountId, objGetFC.sReadingDate, objGetFC.PrevReadingDate);

                for (int i = 0; i < loaddetails.Rows.Count; i++)
                {
                    objGetFC.TariffCode = loaddetails.Rows[i]["tariff_code"] is DBNull ? 0 : Convert.ToInt32(loaddetails.Rows[i]["tariff_code"]);
                    Category = loaddetails.Rows[i]["category"] is DBNull ? "" : Convert.ToString(loaddetails.Rows[i]["category"]);
                    objGetFC.Load = Convert.ToDouble(loaddetails.Rows[i]["san_kw"]);
                    objGetFC.dContractKVALoad = Convert.ToDouble(loaddetails.Rows[i]["san_kva"]);
                    BM = Convert.ToDouble(loaddetails.Rows[i]["bm"]);
                    

                    objGetFC.TotalFCDays = loaddetails.Rows[i]["no_of_days"] is DBNull ? 0 : Convert.ToInt32(loaddetails.Rows[i]["no_of_days"]);
                    objGetFC.TotalFCDaysInMonth = loaddetails.Rows[i]["days_in_month"] is DBNull ? 0 : Convert.ToInt32(loaddetails.Rows[i]["days_in_month"]);
                    objGetFC.TotalFCMonts = loaddetails.Rows[i]["months"] is DBNull ? 0 : Convert.ToInt32(loaddetails.Rows[i]["months"]);
                    // HT or tariff 941 marks the load with LoadTariffFlag 1. For client 200, a
                    // zero kVA load with a positive kW load is derived from kW at a 0.9 factor,
                    // for example 45 kW gives 45 / 0.9 = 50.00. For other clients, a zero kVA load
                    // simply takes the kW value.
                    if (Convert.ToString(loaddetails.Rows[i]["category"]) == "HT" || objGetFC.TariffCode == 941)
                    {
                        objGetFC.LoadTariffFlag = 1;
                        if (objGetFC.dContractKVALoad == 0 && objGetFC.Load > 0.0 && objGetFC.ClientCode == 200 && (Convert.ToString(loaddetails.Rows[i]["category"]) == "HT" || objGetFC.TariffCode == 941))
                        {
                            objGetFC.dContractKVALoad = Math.Round(objGetFC.Load / (Convert.ToDouble(0.9)), 2);
                            objGetFC.dContractKVALoad = objGetFC.dContractKVALoad ;
                        }
                        else if (objGetFC.dContractKVALoad == 0.0)
                            objGetFC.dContractKVALoad = objGetFC.Load;
                    }
                    else if (Category != "LT")
                    {
                        if (objGetFC.dContractKVALoad == 0 && objGetFC.Load > 0.0 && objGetFC.ClientCode == 200)
                        {
                            objGetFC.dContractKVALoad = Math.Round(objGetFC.Load / (Convert.ToDouble(0.9)), 2);
                            objGetFC.dContractKVALoad = objGetFC.dContractKVALoad ;
                        }
                    }
                    else
                    {
                        objGetFC.dContractKVALoad = objGetFC.Load;
                    }

                    // The tariff date is taken from the first returned row for the row's eff_to
                    // date. If no row comes back, Rows[0] throws.
                    DataTable recenttariffdate = GetContractDemand.GetRecenttariffDateByDate(Convert.ToString(loaddetails.Rows[i]["eff_to"]));
                    objGetFC.TariffDate = recenttariffdate.Rows[0]["tariff_date"].ToString();

                    objGetContractDemand.objclsGetContractDemand = objGetFC;
                    // The order matters. GetContractDemandCharge fills the slab list and sets
                    // TempFC, and UpdateFCSlab then copies the list out and clears it, so the
                    // TempFC scaling below must come after both.
                    objGetContractDemand = GetContractDemandCharge(objGetContractDemand);
                    objGetContractDemand = UpdateFCSlab(BM, 1, objGetContractDemand);
                    // With a single-slab tariff at rate 120, a load of 50 and BM 1.5, TempFC is
                    // 6000, this gives 9000, and 9000 is added to the running total.
                    objGetFC.TempFC = objGetFC.TempFC * BM;

                    objGetFC.TempLoadChangeFC = objGetFC.TempLoadChangeFC + objGetFC.TempFC;
                    objGetFC.TempFC = 0;
                    objGetFC = objGetContractDemand.objclsGetContractDemand;
                    objGetFC.FC = objGetFC.TempLoadChangeFC;
                }

                // Rounds to two decimals with halves going away from zero. For example, 10.125
                // becomes 1012.5, then 1013, then 10.13.
                objGetFC.FC = (Math.Round((objGetFC.FC * 100), 0, MidpointRounding.AwayFromZero) / 100.0);
                // Formats the value with at most two decimals and parses it back. Leading zeros
                // from the format disappear on parsing, so only the decimal rounding has any
                // effect.
                objGetFC.FC = Convert.ToDouble((objGetFC.FC.ToString("0##.##")));

            }
            catch (Exception ex)
            {
                throw ex;
            }
            objGetContractDemand.objclsGetContractDemand = objGetFC;
            return objGetContractDemand;
        }
        /// <summary>
        /// Each rate row's amount is dContractKVALoad times its rate, whatever the load type.
        /// FinalFC is overwritten on every row, so TempFC ends as the last row's amount only, and
        /// with no rate rows it is 0. The unit label depends on loadtype: 2 gives HP, 1 gives KW
        /// and any other value gives KVA.
        /// </summary>
        GetContractDemand GetContractDemandCharge(GetContractDemand objGetContractDemand)
        {
            clsGetContractDemand objGetFC = objGetContractDemand.objclsGetContractDemand;
            double FinalFC = 0.0;
            try
            {
                // rate, sequence and loadtype must be non-null in each row. toload and minimumamnt
                // fall back to zero when null.
                DataTable fcdetails = GetFCCharges(objGetFC.TariffCode, objGetFC.TariffDate);
                double dTmpLoad = 0.0;

                foreach (DataRow fcrow in fcdetails.Rows)
                {
                    int ToLoad = fcrow["toload"] is DBNull ? 0 : Convert.ToInt32(fcrow["toload"]);
                    double dRateSlab = Convert.ToDouble(fcrow["rate"]);
                    int Sequence = Convert.ToInt32(fcrow["sequence"]);
                    double minimumamnt = fcrow["minimumamnt"] is DBNull ? 0.0 : Convert.ToDouble(fcrow["minimumamnt"]);
                    int loadtype = Convert.ToInt32(fcrow["loadtype"]);
                    // LastFCRate keeps the first rate it sees while it is zero, so later rows and
                    // later load rows do not replace it.
                    if (objGetFC.LastFCRate == 0.0)
                        objGetFC.LastFCRate = dRateSlab;
                    if (loadtype == 2)
                    {
                        dTmpLoad = objGetFC.dContractKVALoad;
                        double FCUnitsSlab = dTmpLoad;
                        double SlabAmount = dTmpLoad * dRateSlab;
                        FinalFC = SlabAmount;


                        // The HP line carries no day or month counts, unlike the KW and KVA lines.
                        objGetContractDemand.lstFCSlabDetails.Add(new clsGetContractDemand
                        {
                            FCRateSlab = dRateSlab,
                            FCUnitsSlab = FCUnitsSlab,
                            FCSlabAmount = (dTmpLoad * dRateSlab),
                            Sequence = Sequence,
                            FCUnitofMeasure = "HP",
                            LoadTariffFlag = objGetFC.LoadTariffFlag
                        });
                    }
                    else if (loadtype == 1)
                    {
                        double FCUnitsSlab = objGetFC.dContractKVALoad;
                        double SlabAmount = objGetFC.dContractKVALoad * dRateSlab;
                        FinalFC = SlabAmount;


                        objGetContractDemand.lstFCSlabDetails.Add(new clsGetContractDemand
                        {
                            FCRateSlab = dRateSlab,
                            FCUnitsSlab = FCUnitsSlab,
                            FCSlabAmount = (objGetFC.dContractKVALoad * dRateSlab),
                            Sequence = Sequence,
                            FCUnitofMeasure = "KW",
                            TotalFCDays = objGetFC.TotalFCDays,
                            TotalFCDaysInMonth = objGetFC.TotalFCDaysInMonth,
                            TotalFCMonts = objGetFC.TotalFCMonts,
                            LoadTariffFlag = objGetFC.LoadTariffFlag

                        });
                    }
                    else
                    {
                        double FCUnitsSlab = objGetFC.dContractKVALoad;
                        double SlabAmount = objGetFC.dContractKVALoad * dRateSlab;
                        FinalFC = SlabAmount;
                        // This branch adds to this instance's list, while the two branches above
                        // add to the passed object's list. The two are the same list only when the
                        // method runs on the object it is given.
                        lstFCSlabDetails.Add(new clsGetContractDemand
                        {
                            FCRateSlab = dRateSlab,
                            FCUnitsSlab = FCUnitsSlab,
                            FCSlabAmount = (objGetFC.dContractKVALoad * dRateSlab),
                            Sequence = Sequence,
                            FCUnitofMeasure = "KVA",
                            TotalFCDays = objGetFC.TotalFCDays,
                            TotalFCDaysInMonth = objGetFC.TotalFCDaysInMonth,
                            TotalFCMonts = objGetFC.TotalFCMonts,
                            LoadTariffFlag = objGetFC.LoadTariffFlag
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            objGetFC.TempFC = FinalFC;
            objGetContractDemand.objclsGetContractDemand = objGetFC;
            return objGetContractDemand;
        }
        /// <summary>
        /// Copies each slab line of this instance's list into the passed object's
        /// lstFCSlabDetailsTemp, with its amount scaled by BM. For example, 6000 with BM 1.5
        /// becomes 9000. Units are rounded to three decimals and amounts to two, by going through a
        /// string format. The parameter i is not read.
        /// </summary>
        public GetContractDemand UpdateFCSlab(double BM, int i, GetContractDemand objGetContractDemand)
        {
            try
            {
                foreach (clsGetContractDemand objGetFC in lstFCSlabDetails)
                {
                    double Units = objGetFC.FCUnitsSlab;
                    double SlabAmount = objGetFC.FCSlabAmount * BM;
                    int Sequence = objGetFC.Sequence;

                    Units = Convert.ToDouble(Units.ToString("0##.###"));
                    SlabAmount = Convert.ToDouble(SlabAmount.ToString("0##.##"));

                    objGetContractDemand.lstFCSlabDetailsTemp.Add(new clsGetContractDemand
                    {
                        FCRateSlab = objGetFC.FCRateSlab,
                        FCUnitsSlab = Units,
                        FCSlabAmount = SlabAmount,
                        Sequence = Sequence,
                        FCUnitofMeasure = objGetFC.FCUnitofMeasure,
                        TotalFCDays = objGetFC.TotalFCDays,
                        TotalFCDaysInMonth = objGetFC.TotalFCDaysInMonth,
                        TotalFCMonts = objGetFC.TotalFCMonts,
                        LoadTariffFlag = objGetFC.LoadTariffFlag
                    });
                }
                // dBMDCalcRate is set only once, while it is still zero, from this period's lines.
                if ((objGetContractDemand.objclsGetContractDemand.dBMDCalcRate) == 0 && lstFCSlabDetails.Count > 0)
                {
                    if ((objGetContractDemand.objclsGetContractDemand.TariffCode == 211 || objGetContractDemand.objclsGetContractDemand.TariffCode == 212) && lstFCSlabDetails.Count > 1)
                    {
                        // Tariffs 211 and 212 take the second slab's rate when there are two
                        // slabs, else the first.
                        objGetContractDemand.objclsGetContractDemand.dBMDCalcRate = lstFCSlabDetails[1].FCRateSlab;
                    }
                    else
                    {
                        objGetContractDemand.objclsGetContractDemand.dBMDCalcRate = lstFCSlabDetails[0].FCRateSlab;
                    }
                }
                // Clearing here lets the next load row's call to GetContractDemandCharge start
                // with an empty list. Copies already made in lstFCSlabDetailsTemp are kept.
                objGetContractDemand.lstFCSlabDetails.Clear();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return objGetContractDemand;
        }

        /// <summary>
        /// Reads the tariff date for Rank from the first returned row, which must exist. When
        /// Daydiff is 1, the day gap is divided by 30.4375 and Convert.ToInt32 rounds the result to
        /// a whole number, so 365 days gives 11.99 and then 12. Otherwise the days plus one are
        /// divided by 30, so 29 days gives 30 / 30 = 1. The absolute value is returned, so the
        /// result does not depend on which date is later.
        /// </summary>
        public static double NoofMonths(int Rank, string sReadingDate, int Daydiff)
        {
            DataTable recenttariffdate = GetRecenttariffDate(Rank);
            String dRecentTariffDate = recenttariffdate.Rows[0]["tariff_date"].ToString();

            double Months = 0;
            try
            {
                double Days = GetContractDemand.getNoofDays(dRecentTariffDate, sReadingDate);
                if (Daydiff == 1)
                {
                    Months = Convert.ToInt32((((Convert.ToDateTime(dRecentTariffDate)).Subtract(Convert.ToDateTime(sReadingDate))).Days) / 30.4375);
                }
                else
                {
                    Months = Convert.ToDouble((Days + 1) / 30);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Math.Abs(Months);

        }

        /// <summary>
        /// Subtracts the first date from the reading date and returns the total days. The result is
        /// negative when the reading date is earlier, and it has a fraction when the strings carry
        /// times of day. Both strings are parsed under the current culture.
        /// </summary>
        private static double getNoofDays(string prevreadingdate, string sReadingDate)
        {
            try
            {
                DateTime chargedef_todate = Convert.ToDateTime(prevreadingdate);
                DateTime reading_date = Convert.ToDateTime(sReadingDate);
                TimeSpan TS = reading_date - chargedef_todate;
                return TS.TotalDays;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Passes Rank as tariff_year. The caller reads tariff_date from the first row.
        /// </summary>
        public static DataTable GetRecenttariffDate(int Rank)
        {
            try
            {
                PGSqlConnection objPGSQLConnection = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                NpgsqlCommand objSqlCommand = new NpgsqlCommand("get_tariffdate");
                objSqlCommand.Parameters.AddWithValue("tariff_year", Rank);
                DataTable objLtDs = objPGSQLConnection.FetchDataTable(objSqlCommand);
                return objLtDs;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The date is parsed under the current culture and then sent as yyyy-MM-dd. The caller
        /// reads tariff_date from row 0.
        /// </summary>
        public static DataTable GetRecenttariffDateByDate(string CurrentReadingDate)
        {
            try
            {
                PGSqlConnection objPGSQLConnection = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                NpgsqlCommand objSqlCommand = new NpgsqlCommand("get_tariff_currentdate");
                objSqlCommand.Parameters.AddWithValue("currentdate", Convert.ToDateTime(CurrentReadingDate).ToString("yyyy-MM-dd"));
                DataTable objLtDs = objPGSQLConnection.FetchDataTable(objSqlCommand);
                return objLtDs;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns the rate slabs for a tariff code at a tariff date. GetContractDemandCharge reads
        /// toload, rate, sequence, minimumamnt and loadtype from each row.
        /// </summary>
        public DataTable GetFCCharges(int tariff_code, string TariffDate)
        {
            try
            {

                PGSqlConnection objPGSQLConnection = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");

                NpgsqlCommand objSqlCommand = new NpgsqlCommand("billgeneration_get_fc_details");
                objSqlCommand.Parameters.AddWithValue("tariffcode", tariff_code);
                objSqlCommand.Parameters.AddWithValue("tariffdate", Convert.ToDateTime(TariffDate).ToString("yyyy-MM-dd"));
                DataTable objLtDs = objPGSQLConnection.FetchDataTable(objSqlCommand);

                return objLtDs;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Both dates are sent as yyyy-MM-dd. CaluclateContractDemand reads tariff_code, category,
        /// san_kw, san_kva, bm, no_of_days, days_in_month, months and eff_to from each row.
        /// </summary>
        public DataTable GetLoadSlab(string AccountId, string reading_date, string prev_reading_date)
        {
            try
            {
                PGSqlConnection objPGSQLConnection = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");

                NpgsqlCommand objSqlCommand = new NpgsqlCommand("sp_get_bm_months_load_tariff_change");
                objSqlCommand.Parameters.AddWithValue("accid", AccountId);
                objSqlCommand.Parameters.AddWithValue("reading_date", Convert.ToDateTime(reading_date).ToString("yyyy-MM-dd"));
                objSqlCommand.Parameters.AddWithValue("prev_reading", Convert.ToDateTime(prev_reading_date).ToString("yyyy-MM-dd"));
                DataTable objLtDs = objPGSQLConnection.FetchDataTable(objSqlCommand);

                return objLtDs;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }





    }
}
