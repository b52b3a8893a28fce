/*
 * Measures how far a connection's recorded demand exceeds its load and turns that excess into an
 * amount. CalcBmd takes a wrapper holding a clsGetBmd. It converts loads between kW and HP and
 * works out the excess in both units. It then passes the excess and the sanctioned load to
 * CalclateNewBMD, which reads the amount from a PostgreSQL function. The amount is scaled by BM
 * and written into the same clsGetBmd, so TariffCode, RecordedBMD, Load, LoadinHP and BMDPenality
 * can all differ after the call.
 */
using System;
using ZALDENIX.PGSQL.DAL;
using Npgsql;
using System.Configuration;


namespace ZALDENIX.CALCULATION               
{
    public class GetBmd
    {
        /// <summary>
        /// Set from the argument at the start of every CalcBmd call, so it holds whichever object
        /// was processed last.
        /// </summary>
        public clsGetBmd objclsGetBmd;

        public GetBmd CalcBmd(GetBmd objGetBmd)
        {
            objclsGetBmd = objGetBmd.objclsGetBmd;
            try
            {
                double BMD = 0.00;
                double Loadkw = 0.00;
                double LoadHp = 0.00;
                double RecordedBMDkw = 0.00;
                double RecordedBMDhp = 0.00;
                double dConnectedLoadkw = 0.00;
                double dConnectedLoadHp = 0.00;

                // Client 200 keeps exact values. Other clients have each value rounded to the
                // nearest quarter with Math.Round's default to-even rule: 1.3 kW is 5.2 quarters,
                // which rounds to 5, giving 1.25; 1.375 is 5.5 quarters, which rounds to the even
                // 6, giving 1.5. kW and HP are combined at 0.746 kW per HP, so 2 kW plus 1 HP
                // gives 2.746 kW or about 3.68 HP.
                if (objclsGetBmd.ClientCode == 200)
                {
                    Loadkw = objclsGetBmd.Loadkw + (objclsGetBmd.LoadHp * 0.746);
                    LoadHp = (objclsGetBmd.Loadkw / 0.746) + objclsGetBmd.LoadHp;
                    RecordedBMDkw = (objclsGetBmd.RecordedBMD * objclsGetBmd.MeterConstant);
                    RecordedBMDhp = ((objclsGetBmd.RecordedBMD * objclsGetBmd.MeterConstant) / 0.746);
                    dConnectedLoadkw = objclsGetBmd.connected_load;
                    dConnectedLoadHp = (objclsGetBmd.connected_load / 0.746);
                }
                else
                {
                    Loadkw = Math.Round(((objclsGetBmd.Loadkw + (objclsGetBmd.LoadHp * 0.746)) * 4)) / 4;
                    LoadHp = Math.Round(((objclsGetBmd.Loadkw / 0.746) + objclsGetBmd.LoadHp) * 4) / 4;
                    RecordedBMDkw = Math.Round(((objclsGetBmd.RecordedBMD * objclsGetBmd.MeterConstant) * 4)) / 4;
                    RecordedBMDhp = Math.Round(((objclsGetBmd.RecordedBMD * objclsGetBmd.MeterConstant) / 0.746) * 4) / 4;
                    dConnectedLoadkw = Math.Round((objclsGetBmd.connected_load * 4)) / 4;
                    dConnectedLoadHp = Math.Round((objclsGetBmd.connected_load / 0.746) * 4) / 4;
                }
                double dTempRecordedBMD = 0;

                double dTempRecordedBMDKVA = 0;

                // Outside tariffs 511 and 521, a zero load is floored at 0.25 kW, so a recorded 2
                // kW then counts as 1.75 kW of excess. LoadHp is not raised along with it.
                if (Loadkw == 0 && (objclsGetBmd.TariffCode != 511 && objclsGetBmd.TariffCode != 521))
                {
                    Loadkw = 0.25;
                }

                // With bi_dbtflg set to 1, only recorded demand above load counts. Otherwise only
                // TrivectorMeter values 1 and 2 can produce an excess; any other value leaves both
                // excesses at zero.
                if (objclsGetBmd.bi_dbtflg == 1)
                {
                    if (RecordedBMDkw > Loadkw)
                    {
                        dTempRecordedBMD = RecordedBMDkw - Loadkw;
                        dTempRecordedBMDKVA = RecordedBMDhp - LoadHp;
                    }
                }
                else
                {
                    if (objclsGetBmd.TrivectorMeter == 1 || objclsGetBmd.TrivectorMeter == 2)
                    {
                        // When connected load exceeds recorded demand, the excess becomes
                        // connected load minus sanctioned load: connected 10, recorded 8 and load
                        // 6 give 4 kW.
                        if (dConnectedLoadkw > RecordedBMDkw)
                        {
                            dTempRecordedBMD = dConnectedLoadkw - Loadkw;
                            dTempRecordedBMDKVA = dConnectedLoadHp - LoadHp;
                        }
                        else
                        {
                            if (RecordedBMDkw > Loadkw)
                            {
                                dTempRecordedBMD = RecordedBMDkw - Loadkw;
                                dTempRecordedBMDKVA = RecordedBMDhp - LoadHp;
                            }
                        }
                    }
                }

                // Both operands are double, so a BM of zero does not throw. Positive units then
                // give infinity and pass the test, while zero units give NaN and fail it. The
                // tariff changed here is the one sent to CalclateNewBMD and the one the caller
                // sees.
                if (((objclsGetBmd.iUnits) / (objclsGetBmd.BM)) > 40 & objclsGetBmd.TariffCode == 110 & objclsGetBmd.ClientCode == 100)
                {
                    objclsGetBmd.TariffCode = 212;
                }

                // Either excess being positive is enough. The kW and HP figures were
                // quarter-rounded separately, so they need not agree.
                if (dTempRecordedBMD > 0 | dTempRecordedBMDKVA > 0)
                {
                    objclsGetBmd.Load = dTempRecordedBMD;
                    objclsGetBmd.LoadinHP = dTempRecordedBMDKVA;

                    BMD = CalclateNewBMD(objclsGetBmd.TariffCode, dTempRecordedBMD, dTempRecordedBMDKVA, Loadkw, LoadHp);

                    // RecordedBMD is overwritten with the amount times BM; for example, 150.5 with
                    // BM 2 gives 301.
                    objclsGetBmd.RecordedBMD = BMD * objclsGetBmd.BM;
                    BMD = objclsGetBmd.RecordedBMD;
                    // The "0##.##" format keeps two decimals, so parsing the text back rounds the
                    // value to cents.
                    BMD = Convert.ToDouble(BMD.ToString("0##.##"));
                    objclsGetBmd.BMDPenality = BMD;
                }
                else
                {
                    // With no excess, RecordedBMD becomes 0 while BMDPenality, Load and LoadinHP
                    // keep the values the object arrived with.
                    objclsGetBmd.RecordedBMD = 0;
                }
                objGetBmd.objclsGetBmd = objclsGetBmd;

                return objGetBmd;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Sends the tariff, both excesses and both sanctioned loads as decimals to
        /// billgeneration_fetch_bmd_charges over a new connection object. It converts the value
        /// from StringGetValue to double and rounds it to two decimals. Convert.ToDecimal throws
        /// OverflowException for NaN or infinite inputs.
        /// </summary>
        public double CalclateNewBMD(int tariff_code, double excessLoad_kw, double excessLoad_hp, double SanLoadkw, double SanLoadHp)
        {
            double dBMD = 0.00;
            try
            {
                PGSqlConnection obj_pg_connect = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                NpgsqlCommand objPgSql;
                objPgSql = new NpgsqlCommand("billgeneration_fetch_bmd_charges");

                objPgSql.Parameters.AddWithValue("tariff_code", tariff_code);
                objPgSql.Parameters.AddWithValue("excess_load_kw", Convert.ToDecimal(excessLoad_kw));
                objPgSql.Parameters.AddWithValue("excess_load_hp", Convert.ToDecimal(excessLoad_hp));
                objPgSql.Parameters.AddWithValue("san_load_kw", Convert.ToDecimal(SanLoadkw));
                objPgSql.Parameters.AddWithValue("san_load_hp", Convert.ToDecimal(SanLoadHp));

                dBMD = Convert.ToDouble(obj_pg_connect.StringGetValue(objPgSql));
                dBMD = Convert.ToDouble(dBMD.ToString("0##.##"));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dBMD;
        }
    }
}
