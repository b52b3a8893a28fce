/*
 * Computes an EED amount summed over the load and tariff periods returned by GetLoadSlab, plus an
 * EEC amount from VEU. CalcExcesEnergyAndDemand works in place on the wrapper's clsGetEEDandEEC.
 * For each period row it loads the tariff, sanctioned kW, contract kVA and BM. It then reads the
 * bmd count and load type through GetBMD, charges demand above the sanctioned or contract load,
 * and adds the cent-rounded amount to EED. Every period appends the running totals to
 * lstEEDEECSlabDetails, and EEC is computed once after the loop. If rows came back, TariffCode,
 * Loadkw and dContractKVALoad hold the last period's values afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZALDENIX.PGSQL.DAL;
using Npgsql;
using System.Configuration;


namespace ZALDENIX.CALCULATION            
{
    public class GetEEDandEEC
    {
        public clsGetEEDandEEC objclsGetEEDandEEC;

        /// <summary>
        /// The method appends to this list without clearing it, so repeated calls accumulate
        /// entries.
        /// </summary>
        List<clsGetEEDandEEC> _lstEEDandEEC = new List<clsGetEEDandEEC>();
        public List<clsGetEEDandEEC> lstEEDEECSlabDetails
        {
            get { return _lstEEDandEEC; }
            set { _lstEEDandEEC = value; }
        }

        public GetEEDandEEC CalcExcesEnergyAndDemand(GetEEDandEEC objGetVEU)
        {
            objclsGetEEDandEEC = objGetVEU.objclsGetEEDandEEC;
            try
            {
                // For client 100, values below 1 are raised to 1 (LoadHp only outside tariff 621).
                // Each period row then overwrites Loadkw, so that floor survives only when no rows
                // come back.
                if (objclsGetEEDandEEC.Loadkw < 1 && objclsGetEEDandEEC.ClientCode == 100)
                {
                    objclsGetEEDandEEC.Loadkw = 1;
                }
                if (objclsGetEEDandEEC.LoadHp < 1 && objclsGetEEDandEEC.TariffCode != 621 && objclsGetEEDandEEC.ClientCode == 100)
                {
                    objclsGetEEDandEEC.LoadHp = 1;
                }
                double tempBM = 0;

                DataTable dt = GetLoadSlab(objclsGetEEDandEEC.AccountId, objclsGetEEDandEEC.sReadingDate, objclsGetEEDandEEC.PrevReadingDate);
                // Keeping the entry values lets every period start from the same recorded demand
                // and add MCUnits to the original units instead of to an already increased count.
                var tempDBMD = objclsGetEEDandEEC.RecordedBMD;
                var tempUnits = objclsGetEEDandEEC.iUnits;

                var sCategory = "";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    objclsGetEEDandEEC.TariffCode = dt.Rows[i]["tariff_code"] is DBNull ? 0 : Convert.ToInt32(dt.Rows[i]["tariff_code"]);
                    objclsGetEEDandEEC.Loadkw = Convert.ToDouble(dt.Rows[i]["san_kw"]);
                    objclsGetEEDandEEC.dContractKVALoad = Convert.ToDouble(dt.Rows[i]["san_kva"]);
                    tempBM = Convert.ToDouble(dt.Rows[i]["bm"]);


                    // Depends on row order: on a switch from an HT period to an LT one, contract
                    // kVA takes the sanctioned kW value.
                    if (sCategory == "HT"  && Convert.ToString(dt.Rows[i]["category"]) == "LT")
                    {
                        if (objclsGetEEDandEEC.dContractKVALoad == 0 && objclsGetEEDandEEC.Loadkw > 0 && objclsGetEEDandEEC.ClientCode == 200 && Convert.ToString(dt.Rows[i]["category"]) != "LT")
                        {
                            objclsGetEEDandEEC.dContractKVALoad = Math.Round(objclsGetEEDandEEC.Loadkw / 0.9, 2);
                        }
                        else
                        {
                            objclsGetEEDandEEC.dContractKVALoad = objclsGetEEDandEEC.Loadkw;
                        }
                    }
                    else
                    {
                        // For client 200 with no contract kVA, kVA is derived from kW at 0.9 to
                        // two decimals: 45 kW gives 50 kVA and 10 kW gives 11.11.
                        if (objclsGetEEDandEEC.dContractKVALoad == 0 && objclsGetEEDandEEC.Loadkw > 0 && objclsGetEEDandEEC.ClientCode == 200)
                        {
                            objclsGetEEDandEEC.dContractKVALoad = Math.Round(objclsGetEEDandEEC.Loadkw / 0.9, 2);

                        }
                    }
                    // sCategory keeps this period's category for the next one.
                    sCategory = dt.Rows[i]["category"] is DBNull ? "" : Convert.ToString(dt.Rows[i]["category"]);
                    // Restores the entry reading for each period.
                    objclsGetEEDandEEC.RecordedBMD = tempDBMD;
                    // With TODFlag 1 and demand above sanctioned kW, LoadHp is set from demand at
                    // 0.746 kW per HP, so 7.46 gives 10.
                    if (objclsGetEEDandEEC.TODFlag == 1 && (objclsGetEEDandEEC.Loadkw < objclsGetEEDandEEC.RecordedBMD))
                    {
                        objclsGetEEDandEEC.LoadHp = (objclsGetEEDandEEC.RecordedBMD) / 0.746;
                    }

                    double sanloadkw = objclsGetEEDandEEC.Loadkw;


                    double dTempRecordedBMD = 0;
                    // TwoMeterFlag 1 uses the reading as it is; any other value scales it by
                    // MeterConstant.
                    if (objclsGetEEDandEEC.TwoMeterFlag == 1)
                    {
                        dTempRecordedBMD = objclsGetEEDandEEC.RecordedBMD;
                    }
                    else
                    {
                        dTempRecordedBMD = (objclsGetEEDandEEC.RecordedBMD * objclsGetEEDandEEC.MeterConstant);
                    }

                    double dContractKVALoad;
                    dContractKVALoad = objclsGetEEDandEEC.dContractKVALoad;
                    DataTable dtperiodBMD = GetBMD(objclsGetEEDandEEC.TariffCode, objclsGetEEDandEEC.sReadingDate);
                    // Only the first row is read, so an empty GetBMD result throws
                    // IndexOutOfRangeException, which the catch rethrows.
                    int iMonthBMD = Convert.ToInt32(dtperiodBMD.Rows[0]["bmd"]);
                    int loadtype = Convert.ToInt32(dtperiodBMD.Rows[0]["loadtype"]);

                    // The branch follows the object's TariffCategory, not the period row's
                    // category.
                    if (objclsGetEEDandEEC.TariffCategory == "LT")
                    {
                        // For client 200 with no sanctioned kW, kW is derived from contract kVA at
                        // 0.9, so 50 kVA gives 45 kW.
                        if (sanloadkw == 0 & objclsGetEEDandEEC.dContractKVALoad > 0 & objclsGetEEDandEEC.ClientCode == 200)
                        {
                            sanloadkw = Math.Round(objclsGetEEDandEEC.dContractKVALoad * 0.9, 2);
                        }
                        if (objclsGetEEDandEEC.dContractKVALoad == 0 & sanloadkw > 0 & objclsGetEEDandEEC.ClientCode == 200 & objclsGetEEDandEEC.TariffCode == 941)
                        {
                            sanloadkw = Math.Round(sanloadkw / 0.9, 2);
                        }
                       
                        // Load type 1 charges demand above sanctioned kW and load type 3 charges
                        // demand above contract kVA. Zero units or any other type add nothing for
                        // this period.
                        if (loadtype == 1 && (dTempRecordedBMD) > sanloadkw && objclsGetEEDandEEC.iUnits > 0)
                        {
                            // MCUnits is added to the units read on entry, so it counts once however
                            // many slabs qualify.
                            objclsGetEEDandEEC.iUnits = tempUnits + objclsGetEEDandEEC.MCUnits;
                            // For example, 12 kW recorded against 10 sanctioned is 2 kW of excess;
                            // with FCRate 100, bm 1 and a bmd count of 2, the period amount is
                            // 400.
                            double excessLoadKw = dTempRecordedBMD - sanloadkw;

                            //EED calculation for Month bmd
                            objclsGetEEDandEEC.FinalEED = objclsGetEEDandEEC.FCRate * excessLoadKw * tempBM * iMonthBMD;
                        }
                        else if (loadtype == 3 && (dTempRecordedBMD) > dContractKVALoad && objclsGetEEDandEEC.iUnits > 0)
                        {
                            if (objclsGetEEDandEEC.ClientCode == 200 & objclsGetEEDandEEC.TariffCategory == "HT" &
                                objclsGetEEDandEEC.Mtr_Connected == 1)
                            {
                                dTempRecordedBMD = dTempRecordedBMD + (dTempRecordedBMD * 0.02);
                            }
                            else
                            {
                                objclsGetEEDandEEC.iUnits = tempUnits + objclsGetEEDandEEC.MCUnits;
                            }

                            // For example, 60 recorded against a 50 kVA contract is 10 of excess,
                            // multiplied by FCRate, bm and the bmd count.
                            double excessLoadKw = dTempRecordedBMD - dContractKVALoad;


                            //EED calculation for metered monthly bmd
                            objclsGetEEDandEEC.FinalEED = objclsGetEEDandEEC.FCRate * excessLoadKw * tempBM * iMonthBMD;
                        }
                    }
                    else
                    {
                        // Outside LT, client 200 HT accounts with Mtr_Connected 1 have recorded
                        // demand raised by 2% (100 becomes 102) before the comparison.
                        if (objclsGetEEDandEEC.ClientCode == 200 & objclsGetEEDandEEC.TariffCategory == "HT" &
                                 objclsGetEEDandEEC.Mtr_Connected == 1)
                        {
                            dTempRecordedBMD = dTempRecordedBMD + (dTempRecordedBMD * 0.02);
                        }
                        // This path uses a fixed factor of 2 instead of the bmd count: 12 excess
                        // with FCRate 300 and bm 1 gives 7200.
                        if (loadtype == 3 && dTempRecordedBMD > dContractKVALoad)
                        {
                            var dTempRecordedBMDAvg = (dTempRecordedBMD) - dContractKVALoad;
                            objclsGetEEDandEEC.FinalEED = dTempRecordedBMDAvg * objclsGetEEDandEEC.FCRate * tempBM * 2;
                        }
                    }

                    // Rounds to cents with midpoints away from zero, so 12.3456 becomes 12.35.
                    objclsGetEEDandEEC.FinalEED = Math.Round(objclsGetEEDandEEC.FinalEED * 100, 0, MidpointRounding.AwayFromZero) / 100;
                    objclsGetEEDandEEC.FinalEED = Convert.ToDouble(objclsGetEEDandEEC.FinalEED.ToString("0##.##"));

                    // Adds to EED's incoming value, which this method does not reset, so the total
                    // includes whatever EED the object arrived with.
                    objclsGetEEDandEEC.EED = objclsGetEEDandEEC.EED + objclsGetEEDandEEC.FinalEED;

                    // Clearing FinalEED stops a period that charges nothing from re-adding the
                    // previous amount. The first period starts from the FinalEED the caller
                    // supplied.
                    objclsGetEEDandEEC.FinalEED = 0;

                    // Entries hold running EED totals and the EEC from before the step below, not
                    // per-period amounts.
                    objGetVEU.lstEEDEECSlabDetails.Add(new clsGetEEDandEEC() { EEC = objclsGetEEDandEEC.EEC, EED = objclsGetEEDandEEC.EED });

                }
                
              
                // EEC is VEU times LastECRate times 2 and does not depend on the periods; 150 at
                // 6.5 gives 1950. It is then rounded to cents with midpoints away from zero.
                objclsGetEEDandEEC.EEC = objclsGetEEDandEEC.VEU * objclsGetEEDandEEC.LastECRate * 2;
                objclsGetEEDandEEC.EEC = Math.Round(objclsGetEEDandEEC.EEC*100, MidpointRounding.AwayFromZero) / 100;
                objclsGetEEDandEEC.EEC = Convert.ToDouble(objclsGetEEDandEEC.EEC.ToString("0##.##"));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return objGetVEU;
        }


        /// <summary>
        /// ReadingDate is passed through as text, unlike GetLoadSlab, which reformats its dates.
        /// </summary>
        public DataTable GetBMD(int tariff_code, string ReadingDate)
        {
            try
            {
                PGSqlConnection obj_pg_connect = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                NpgsqlCommand objPgSql;
                objPgSql = new NpgsqlCommand("billgeneration_get_bmd");
                objPgSql.Parameters.AddWithValue("tariff_code", tariff_code);
                objPgSql.Parameters.AddWithValue("reading_date", ReadingDate);
                DataTable dtbmd = obj_pg_connect.FetchDataTable(objPgSql);               
                return dtbmd;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Both dates are parsed with the current culture and sent as yyyy-MM-dd. The rows come
        /// back in the order the function returns them, and the HT-to-LT check relies on that
        /// order.
        /// </summary>
        public DataTable GetLoadSlab(string AccountId, string reading_date, string prev_reading_date)
        {
            try
            {
                PGSqlConnection obj_pg_connect = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                NpgsqlCommand objPgSql;
                objPgSql = new NpgsqlCommand("sp_get_bm_months_load_tariff_change");
                objPgSql.Parameters.AddWithValue("accid", AccountId);
                objPgSql.Parameters.AddWithValue("reading_date", Convert.ToDateTime(reading_date).ToString("yyyy-MM-dd"));
                objPgSql.Parameters.AddWithValue("prev_reading", Convert.ToDateTime(prev_reading_date).ToString("yyyy-MM-dd"));

                DataTable dt = obj_pg_connect.FetchDataTable(objPgSql);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
