/*
 * Adjusts the billed units (iUnits) on a shared clsGetVEU object for connected load and recorded
 * maximum demand, with ClientCode 100 and 200 handled differently. In order, it sets minimum
 * loads, rounds loads to quarters, subtracts open-access and net-generation units, and scales the
 * recorded demand by the meter constant. For client 200 HT meters it also adds a 2% demand and 3%
 * unit uplift. Finally, for tariff load types 1 and 3 from billgeneration_get_bmd, it cuts units
 * in proportion to load over demand and stores the excess as VEU.
 */
using ZALDENIX.PGSQL.DAL;
using System;
using System.Data;

namespace ZALDENIX.CALCULATION
{
    public class GetVEU
    {
        public clsGetVEU objclsGetVEU;

        public GetVEU CalcVEU(GetVEU objGetVEU)
        {
            objclsGetVEU = objGetVEU.objclsGetVEU;
            try
            {
                // For ClientCode 100, loads below 1 are raised to 1; the hp minimum does not apply
                // to tariff 621.
                if (objclsGetVEU.Loadkw < 1 && objclsGetVEU.ClientCode == 100)
                    objclsGetVEU.Loadkw = 1;

                if (objclsGetVEU.LoadHp < 1 && objclsGetVEU.TariffCode != 621 && objclsGetVEU.ClientCode == 100)
                    objclsGetVEU.LoadHp = 1;

                double VEU, rLoadkw, rLoadHp, Recorded_BMD;

                // Under TOD, when demand exceeds the kW load, LoadHp is taken from demand divided
                // by 0.746. Clients other than 200 round this to the nearest quarter: 3 / 0.746 =
                // 4.021, times 4 is 16.09, which rounds to 16 and gives 4.0.
                if (objclsGetVEU.TODFlag == 1 && objclsGetVEU.Loadkw < objclsGetVEU.RecordedBMD)
                {
                    if (objclsGetVEU.ClientCode == 200)
                    {
                        objclsGetVEU.LoadHp = objclsGetVEU.RecordedBMD / 0.746;
                    }
                    else
                    {
                        objclsGetVEU.LoadHp = Math.Round((objclsGetVEU.RecordedBMD / 0.746) * 4, 0, MidpointRounding.AwayFromZero) / 4;
                    }
                }
                else
                {
                    double LoadHp = 0, Loadkw = 0;
                    if (objclsGetVEU.ClientCode == 200)
                    {
                        objclsGetVEU.Loadkw = objclsGetVEU.Loadkw;
                        LoadHp = objclsGetVEU.LoadHp;
                        objclsGetVEU.LoadHp = objclsGetVEU.LoadHp;
                        Loadkw = objclsGetVEU.Loadkw;
                    }
                    else
                    {
                        // Quarter rounding, half away from zero: 2.6 becomes 10.4, then 10, then
                        // 2.5.
                        objclsGetVEU.Loadkw = Math.Round(objclsGetVEU.Loadkw * 4, 0, MidpointRounding.AwayFromZero) / 4;
                        LoadHp = objclsGetVEU.LoadHp;
                        objclsGetVEU.LoadHp = Math.Round(objclsGetVEU.LoadHp * 4, 0, MidpointRounding.AwayFromZero) / 4;
                        Loadkw = objclsGetVEU.Loadkw;
                    }
                }

                // Open-access units are subtracted only for client 200.
                if (objclsGetVEU.dOpenAccessConsumed > 0 && objclsGetVEU.ClientCode == 200)
                {
                    objclsGetVEU.iUnits = objclsGetVEU.iUnits - objclsGetVEU.dOpenAccessConsumed;
                }
                else
                    objclsGetVEU.iUnits = objclsGetVEU.iUnits;

                // For LT, net generation is subtracted only when consumption exceeds it. For HT,
                // dNetGenerationKVAH is subtracted only when it exceeds dNetGeneration.
                if (objclsGetVEU.dNetGeneration > 0 && objclsGetVEU.ClientCode == 200 && objclsGetVEU.TariffCategory == "LT")
                {
                    if (objclsGetVEU.dNetConsumption > objclsGetVEU.dNetGeneration)
                        objclsGetVEU.iUnits = objclsGetVEU.iUnits - Convert.ToDouble(objclsGetVEU.dNetGeneration);
                    else
                        objclsGetVEU.iUnits = objclsGetVEU.iUnits;
                }
                else if (objclsGetVEU.dNetGenerationKVAH > 0 && objclsGetVEU.ClientCode == 200 && objclsGetVEU.TariffCategory == "HT")
                {
                    if (objclsGetVEU.dNetGenerationKVAH > objclsGetVEU.dNetGeneration)
                        objclsGetVEU.iUnits = objclsGetVEU.iUnits - Convert.ToDouble(objclsGetVEU.dNetGenerationKVAH);
                    else
                        objclsGetVEU.iUnits = objclsGetVEU.iUnits;
                }

                VEU = 0;
                rLoadkw = 0;
                rLoadHp = 0;
                Recorded_BMD = 0;

                // Without the two-meter flag, demand is scaled by MeterConstant, so a reading of
                // 2.5 with constant 40 gives 100.
                if (objclsGetVEU.TwoMeterFlag == 1)
                {
                    Recorded_BMD = objclsGetVEU.RecordedBMD;
                }
                else
                    Recorded_BMD = (objclsGetVEU.RecordedBMD * objclsGetVEU.MeterConstant);

                // rLoadHp holds contract demand in kVA, not hp. For clients other than 200,
                // Math.Round here rounds half to even: 2.625 times 4 is 10.5, which rounds to 10
                // and gives 2.5, unlike the away-from-zero rounding above.
                if (objclsGetVEU.ClientCode == 200)
                {
                    rLoadHp = objclsGetVEU.dContractDemandKVA;
                    rLoadkw = objclsGetVEU.Loadkw;
                }
                else
                {
                    rLoadHp = Math.Round(objclsGetVEU.dContractDemandKVA * 4) / 4;
                    rLoadkw = Math.Round(objclsGetVEU.Loadkw * 4) / 4;
                }

                // For client 200 HT with a connected meter, both branches apply the same uplift:
                // demand 100 becomes 102 and units 1000 become 1030.
                if (objclsGetVEU.ClientCode == 200 && objclsGetVEU.TariffCategory == "HT" && objclsGetVEU.Mtr_Connected == 1 && objclsGetVEU.LTHT_Flag == 0)
                {
                    Recorded_BMD = Recorded_BMD + Recorded_BMD * 0.02;
                    objclsGetVEU.iUnits = objclsGetVEU.iUnits;
                    objclsGetVEU.iUnits = objclsGetVEU.iUnits + (objclsGetVEU.iUnits * .03);
                }
                else if (objclsGetVEU.ClientCode == 200 && objclsGetVEU.TariffCategory == "HT" && objclsGetVEU.Mtr_Connected == 1)
                {
                    Recorded_BMD = Recorded_BMD + Recorded_BMD * 0.02;
                    objclsGetVEU.iUnits = objclsGetVEU.iUnits;
                    objclsGetVEU.iUnits = objclsGetVEU.iUnits + (objclsGetVEU.iUnits * .03);
                }
                else if (objclsGetVEU.LTHT_Flag != 0)
                {
                    objclsGetVEU.iUnits = objclsGetVEU.iUnits;
                }
                else
                {
                    objclsGetVEU.iUnits = objclsGetVEU.iUnits;
                }

                // The procedure must return at least one row with non-null bmd and Loadtype.
                // Otherwise Rows[0] or Convert.ToInt32 throws.
                DataTable dtbmd = GetBMD(objclsGetVEU.TariffCode, objclsGetVEU.sReadingDate);
                var bmd = Convert.ToInt32(dtbmd.Rows[0]["bmd"]);

                var TariffType = Convert.ToInt32(dtbmd.Rows[0]["Loadtype"]);
                // Load type 1 compares demand with the kW load, type 3 with contract demand, and
                // any other type leaves units alone. Example: 1030 units, load 80, demand 102 give
                // VEU = 1030 × (1 − 80/102) = 222.16, leaving 807.84 billed units.
                if (TariffType == 1 && Recorded_BMD > rLoadkw)
                {
                    objclsGetVEU.VEU = objclsGetVEU.iUnits * (1 - (rLoadkw / Recorded_BMD));
                    VEU = objclsGetVEU.iUnits - objclsGetVEU.VEU;
                    objclsGetVEU.iUnits = VEU;
                }
                else if (TariffType == 3 && Recorded_BMD > rLoadHp)
                {
                    objclsGetVEU.VEU = objclsGetVEU.iUnits * (1 - (rLoadHp / Recorded_BMD));
                    VEU = objclsGetVEU.iUnits - objclsGetVEU.VEU;
                    objclsGetVEU.iUnits = VEU;
                }

                objGetVEU.objclsGetVEU = objclsGetVEU;
                return objGetVEU;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads the demand rule row for a tariff and reading date from "pgSqlSlave".
        /// </summary>
        public DataTable GetBMD(int tariff_code, string sReadingDate)
        {
            try
            {
                PGSqlConnection Conn = new PGSqlConnection(Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand("billgeneration_get_bmd");
                cmd.Parameters.AddWithValue("tariff_code", tariff_code);
                cmd.Parameters.AddWithValue("reading_date", sReadingDate);

                System.Data.DataTable dt = Conn.FetchDataTable(cmd);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
