/*
 * Works out a power-factor penalty for one bill and returns it, also storing it in PFPenality on
 * the shared clsGetPFPenality object. Client 100 is split into an HT branch, which penalises PF
 * below 0.90 with a grace period of about three months from the date of service, and an LT branch
 * for tariff codes above 299, which penalises PF below 0.85 and caps the penalty at 30% of iUnits.
 * Both client-100 branches round PF to two decimals first. Any other client has its loads
 * normalised, after which GetBMD supplies a load type from the database, and type 1 is penalised
 * per kW of load.
 */
using System;
using ZALDENIX.PGSQL.DAL;
using Npgsql;
using System.Data;
using System.Configuration;

namespace ZALDENIX.CALCULATION
{
    public class GetPFPenality
    {
        public clsGetPFPenality objclsGetPFPenality;

        /// <summary>
        /// Takes the working object from the instance passed in and changes RecordedPF, Loadkw,
        /// LoadHp and dContractKVALoad as well as PFPenality; when no penalty condition matches,
        /// the value PFPenality already held is returned unchanged.
        /// </summary>
        public double CalcRecordedPF(GetPFPenality objGetPFPenality)
        {
            objclsGetPFPenality = objGetPFPenality.objclsGetPFPenality;
            try
            {
                // HT accounts of client 100 are penalised when a trivector meter records PF above
                // 0 and below 0.90, or when the average PF is in that range and the recorded PF is
                // below 0.90.
                if (objclsGetPFPenality.TariffCategory == "HT" && objclsGetPFPenality.ClientCode == 100)
                {
                    // ***HT only
                    if ((objclsGetPFPenality.TrivectorMeter == 1 && objclsGetPFPenality.RecordedPF > 0 && objclsGetPFPenality.RecordedPF < 0.90) || (objclsGetPFPenality.AveragePF > 0 && objclsGetPFPenality.AveragePF < 0.90 && objclsGetPFPenality.RecordedPF < 0.90))
                    {
                        // if recordedPF is 0, assigning avgPF as recordedPF
                        if (objclsGetPFPenality.RecordedPF == 0)
                        {
                            objclsGetPFPenality.RecordedPF = objclsGetPFPenality.AveragePF;
                        }
                        // Rounds PF to two decimals by its third digit: 0.856 floors to 0.85 with
                        // a remainder of 0.006, giving 6, so it becomes 0.86; 0.853 stays 0.85.
                        double recordedPF = Math.Floor(100 * objclsGetPFPenality.RecordedPF) / 100;
                        double num = Math.Floor((Convert.ToDouble(objclsGetPFPenality.RecordedPF) % 0.01f) * 1000);
                        if (Convert.ToDouble(num) >= 5)
                        {
                            objclsGetPFPenality.RecordedPF = recordedPF + 0.01;
                        }
                        else
                        {
                            objclsGetPFPenality.RecordedPF = recordedPF;
                        }
                        //0.9_pf
                        double recordedmax = 0.9 - (objclsGetPFPenality.RecordedPF);
                        // The penalty is iUnits times three times the shortfall below 0.90, e.g.
                        // PF 0.86 on 1000 units gives 0.04 × 3 × 1000 = 120, kept to at most two
                        // decimals.
                        double finalpfpcnt = recordedmax * 3;
                        double pfPenality = (objclsGetPFPenality.iUnits) * finalpfpcnt;
                        pfPenality = Convert.ToDouble(pfPenality.ToString("0##.##"));
                        DateTime curDate = DateTime.Now.Date;
                        // Permanant Service & PF penality =(Less than 3 Month) PF Penality =0  ,(on incomplete months)
                        double monthcal = Convert.ToDouble(Convert.ToDateTime(objclsGetPFPenality.sReadingDate).Subtract(Convert.ToDateTime(objclsGetPFPenality.DateOfService)).Days / (365.25 / 12));
                        // Service of about three months or less, counted as days divided by
                        // 30.4375, waives the penalty; e.g. 80 days is 2.63 months.
                        if (monthcal <= 3)
                        {
                            pfPenality = 0;
                        }
                        objclsGetPFPenality.PFPenality = pfPenality;
                    }
                }
                else if (objclsGetPFPenality.ClientCode == 100)
                {
                    // ***LT only
                    if (((objclsGetPFPenality.TrivectorMeter == 1 && objclsGetPFPenality.RecordedPF > 0 && objclsGetPFPenality.RecordedPF < 0.85) || (objclsGetPFPenality.AveragePF > 0 && objclsGetPFPenality.AveragePF < 0.85 && objclsGetPFPenality.RecordedPF < 0.85)) && objclsGetPFPenality.TariffCode > 299)
                    {
                        // if recordedPF is 0, assigning avgPF as recordedPF
                        if (objclsGetPFPenality.RecordedPF == 0)
                        {
                            objclsGetPFPenality.RecordedPF = objclsGetPFPenality.AveragePF;
                        }
                        // Reached for client 100 outside HT when the tariff code is above 299 and
                        // the same meter-or-average test finds PF below 0.85; PF is then rounded
                        // as in the HT branch.
                        double recordedPF = Math.Floor(100 * objclsGetPFPenality.RecordedPF) / 100;
                        double num = Math.Floor((Convert.ToDouble(objclsGetPFPenality.RecordedPF) % 0.01f) * 1000);
                        if (Convert.ToDouble(num) >= 5)
                        {
                            objclsGetPFPenality.RecordedPF = recordedPF + 0.01;
                        }
                        else
                        {
                            objclsGetPFPenality.RecordedPF = recordedPF;
                        }
                        //0.85_pf
                        double recordedmax = 0.85 - (objclsGetPFPenality.RecordedPF);
                        // Twice the shortfall below 0.85 times iUnits, e.g. PF 0.70 on 1000 units
                        // gives 300.
                        double finalpfpcnt = recordedmax * 2;
                        double pfPenality = (objclsGetPFPenality.iUnits) * finalpfpcnt;
                        pfPenality = Convert.ToDouble(pfPenality.ToString("0##.##"));
                        objclsGetPFPenality.PFPenality = pfPenality;
                        // Example of the cap: PF 0.60 on 1000 units would give 500 but is limited
                        // to 300.
                        double pfcapporing = (objclsGetPFPenality.iUnits) * 0.30;
                        pfcapporing = Convert.ToDouble(pfcapporing.ToString("0##.##"));
                        if (objclsGetPFPenality.PFPenality > pfcapporing)
                        {
                            objclsGetPFPenality.PFPenality = pfcapporing;
                        } // pf penalty capped at 30%
                    }
                }
                else
                {
                    // Other clients: loads below 1 are raised to 1 before use, and the penalty
                    // below is computed from Loadkw.
                    if (objclsGetPFPenality.Loadkw < 1)
                    {
                        objclsGetPFPenality.Loadkw = 1;
                    }

                    if (objclsGetPFPenality.LoadHp < 1 && objclsGetPFPenality.TariffCode != 621 && objclsGetPFPenality.ClientCode == 100)
                    {
                        objclsGetPFPenality.LoadHp = 1;
                    }

                    // Only client 200 gets the contract kVA floor.
                    if (objclsGetPFPenality.dContractKVALoad < 1 && objclsGetPFPenality.ClientCode == 200)
                    {
                        objclsGetPFPenality.dContractKVALoad = 1;
                    }
                    // With TOD metering and a recorded demand above the kW load, LoadHp follows
                    // the demand: client 200 takes it directly, while others divide kW by 0.746
                    // and round to the nearest quarter, e.g. 10 kW gives 13.40 HP, stored as 13.5.
                    if (objclsGetPFPenality.TODFlag == 1 && objclsGetPFPenality.Loadkw < objclsGetPFPenality.RecordedBMD)
                    {
                        if (objclsGetPFPenality.ClientCode == 200)
                        {
                            objclsGetPFPenality.LoadHp = objclsGetPFPenality.RecordedBMD;
                        }
                        else
                        {
                            objclsGetPFPenality.LoadHp = Math.Round(((objclsGetPFPenality.RecordedBMD / 0.746) * 4), 0, MidpointRounding.AwayFromZero) / 4;
                        }
                    }
                    else
                    {
                        double load_HP = 0;
                        double load_kw = 0;
                        if (objclsGetPFPenality.ClientCode == 200)
                        {
                            objclsGetPFPenality.Loadkw = objclsGetPFPenality.Loadkw;
                            load_HP = objclsGetPFPenality.LoadHp;
                            objclsGetPFPenality.LoadHp = objclsGetPFPenality.LoadHp;
                            load_kw = objclsGetPFPenality.Loadkw;
                        }
                        else
                        {
                            // Rounds to the nearest quarter with halves away from zero, e.g. 2.1
                            // becomes 2.0 and 2.125 becomes 2.25.
                            objclsGetPFPenality.Loadkw = Math.Round((objclsGetPFPenality.Loadkw * 4), 0, MidpointRounding.AwayFromZero) / 4;
                            load_HP = objclsGetPFPenality.LoadHp;
                            objclsGetPFPenality.LoadHp = Math.Round((objclsGetPFPenality.LoadHp * 4), 0, MidpointRounding.AwayFromZero) / 4;
                            load_kw = objclsGetPFPenality.Loadkw;
                        }
                    }

                    //added for minimum PF penality
                    DataTable dt_PFDetails; int BMD; int load_type;
                    // Needs at least one row, since only the first row's loadtype decides whether
                    // the penalty applies.
                    dt_PFDetails = GetBMD(objclsGetPFPenality.TariffCode, objclsGetPFPenality.sReadingDate);
                    BMD = Convert.ToInt32(dt_PFDetails.Rows[0]["bmd"]);
                    load_type = Convert.ToInt32(dt_PFDetails.Rows[0]["loadtype"]);

                    // Load type 1 with PF above 0 and below 0.90 is penalised by (0.90 − PF) × 100
                    // × Loadkw × 2.5, with PF below 0.70 counted as 0.70; e.g. PF 0.80 on 10 kW
                    // gives 250, and PF 0.50 gives 500.
                    if (load_type == 1 && objclsGetPFPenality.RecordedPF > 0 && objclsGetPFPenality.RecordedPF < 0.90)
                    {
                        double RecordedPF = objclsGetPFPenality.RecordedPF;
                        if (objclsGetPFPenality.RecordedPF < 0.70)
                        {
                            RecordedPF = 0.70;
                        }
                        objclsGetPFPenality.PFPenality = (0.90 - RecordedPF) * 100 * (objclsGetPFPenality.Loadkw) * 2.5;
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return objclsGetPFPenality.PFPenality;

        }

        /// <summary>
        /// Runs billgeneration_get_bmd for the tariff code and the reading date, passing the
        /// reading date as the caller's string, and returns the fetched rows.
        /// </summary>
        public DataTable GetBMD(int tariff_code, string sReadingDate)
        {
            try
            {
                PGSqlConnection dbConnection = new PGSqlConnection((Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"])), "pgSqlSlave");
                NpgsqlCommand command = new NpgsqlCommand("billgeneration_get_bmd");
                command.Parameters.AddWithValue("tariff_code", tariff_code);
                command.Parameters.AddWithValue("reading_date", sReadingDate);
                DataTable dt = dbConnection.FetchDataTable(command);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }

}
