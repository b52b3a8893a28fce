/*
 * Derives open-access and captive-generation surcharges for a consumer on one clsGetSurcharge
 * object. CaluclateSurcharge first fetches a cross-subsidy rate keyed on tariff and voltage class,
 * and charges it on non-captive energy. For client 100 it may instead charge open-access
 * consumption. It then reads wheeling, regenerator and procurement rates for the tariff and
 * multiplies them by the matching energy figures. Each amount is only assigned when its condition
 * holds, so otherwise it keeps whatever value it came in with.
 */
using System;
using ZALDENIX.PGSQL.DAL;
using Npgsql;
using System.Data;
using System.Configuration;

namespace ZALDENIX.CALCULATION
{
   public class GetSurcharge
    {
        public clsGetSurcharge objclsGetSurcharge;
       
        /// <summary>
        /// The argument must carry a populated objclsGetSurcharge; the same object is updated and
        /// returned inside the argument.
        /// </summary>
        public GetSurcharge CaluclateSurcharge(GetSurcharge objGetSurcharge)
        {
            try
            {
                objclsGetSurcharge = objGetSurcharge.objclsGetSurcharge;
                // iVoltageClass is sent to the lookup as its rebate_id parameter.
                objclsGetSurcharge.dHTSurChargeCrossSubsidyRate = GetCrossSubsidySurcharge(objclsGetSurcharge.TariffCode, objclsGetSurcharge.iVoltageClass);

                // CrossEnable equal to 1 zeroes the rate, which skips both cross-subsidy branches
                // below.
                if (objclsGetSurcharge.CrossEnable == 1)
                {
                    objclsGetSurcharge.dHTSurChargeCrossSubsidyRate = 0;
                }
                if (objclsGetSurcharge.dHTSurChargeCrossSubsidyRate > 0 && objclsGetSurcharge.dNonCaptiveEnergy > 0)
                {
                    objclsGetSurcharge.dCrossSubsidyCharges = objclsGetSurcharge.dHTSurChargeCrossSubsidyRate * Convert.ToDouble(objclsGetSurcharge.dNonCaptiveEnergy);
                }
                // For client 100 this replaces the non-captive charge rather than adding to it.
                // With rate 1.5, 1000 non-captive units and 400 open-access units, the charge ends
                // at 600, not 2100.
                if(objclsGetSurcharge.dHTSurChargeCrossSubsidyRate > 0 && objclsGetSurcharge.dOpenAccessConsumed > 0 && objclsGetSurcharge.ClientCode == 100)//openaccess hrg cross subsidy
                {
                    objclsGetSurcharge.dCrossSubsidyCharges = objclsGetSurcharge.dHTSurChargeCrossSubsidyRate * Convert.ToDouble(objclsGetSurcharge.dOpenAccessConsumed);
                }
                // Only the first row is used. If no row comes back, the three rates and their
                // amounts are left as they arrived.
                DataTable dtSurcharge = GetOtherSurCharges(objclsGetSurcharge.TariffCode, objclsGetSurcharge.iRebateId);
                if (dtSurcharge.Rows.Count > 0)
                {
                    objclsGetSurcharge.dWheelingCaptiveTaxRate = Convert.ToDouble(dtSurcharge.Rows[0]["t_htoc_wheeling_energy_tax"]);
                    objclsGetSurcharge.dHTSurChargeRegenRate = Convert.ToDouble(dtSurcharge.Rows[0]["t_htoc_proc_noncaptive_regenerator"]);
                    objclsGetSurcharge.dAdditionalChargesEnergyProcuredRate = Convert.ToDouble(dtSurcharge.Rows[0]["t_htoc_proc_open_access_proc"]);

                    // Both amounts are computed when either energy figure is positive, so a zero
                    // captive or non-captive figure simply yields a zero amount. The decimal
                    // energies are converted to double before multiplying.
                    if (objclsGetSurcharge.dCaptiveEnergy > 0 || objclsGetSurcharge.dNonCaptiveEnergy > 0)
                    {
                        objclsGetSurcharge.dWheeledEnergyCaptiveTax = objclsGetSurcharge.dWheelingCaptiveTaxRate * Convert.ToDouble(objclsGetSurcharge.dCaptiveEnergy);
                        objclsGetSurcharge.dAdditionalChargesNonCaptiveRegenrators = objclsGetSurcharge.dHTSurChargeRegenRate * Convert.ToDouble(objclsGetSurcharge.dNonCaptiveEnergy);
                    }
                    if (objclsGetSurcharge.dOpenAccessConsumed > 0 && objclsGetSurcharge.ClientCode == 100)//openaccess hrg additional proc charge
                    {
                        objclsGetSurcharge.dAdditionalChargesEnergyProcuredAmount = objclsGetSurcharge.dAdditionalChargesEnergyProcuredRate * Convert.ToDouble(objclsGetSurcharge.dOpenAccessConsumed);
                    }
                }
                objGetSurcharge.objclsGetSurcharge = objclsGetSurcharge;
                return objGetSurcharge;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public double GetCrossSubsidySurcharge(int tariffcode, int rebateid)
        {
            try
            {
                 // Unlike the rebate and tax lookups, no "pgSqlSlave" name is passed when building
                 // this connection.
                 PGSqlConnection slavedb = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]));
                 NpgsqlCommand objNpgsqlCommand = new NpgsqlCommand("get_cross_subsidy");
                objNpgsqlCommand.Parameters.AddWithValue("tariff_code", tariffcode);
                objNpgsqlCommand.Parameters.AddWithValue("rebate_id", rebateid);
                string result = slavedb.StringGetValue(objNpgsqlCommand);
                if (result == "0" || result == null || result == "")
                {
                    result = "0";
                }
                return Convert.ToDouble(result);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Only tariff_code is sent to get_other_surcharges; the caller reads three rate columns
        /// from the first row.
        /// </summary>
        public DataTable GetOtherSurCharges(int tariffCode, int iRebateId)
        {
            try
            {
                DataTable dt = new DataTable();
             
                PGSqlConnection slavedb = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]));
                NpgsqlCommand objNpgsqlCommand = new NpgsqlCommand("get_other_surcharges");
                objNpgsqlCommand.Parameters.AddWithValue("tariff_code", tariffCode);
                dt = slavedb.FetchDataTable(objNpgsqlCommand);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }

    /// <summary>
    /// This is the input and output record for CaluclateSurcharge. The tariff code, voltage class,
    /// energies, CrossEnable and ClientCode come in. The rates and charge amounts are written back.
    /// </summary>
    public class clsGetSurcharge
    {
        public int TariffCode { get; set; }
        public int iVoltageClass { get; set; }
        public double dHTSurChargeCrossSubsidyRate { get; set; }
        public int CrossEnable { get; set; }
        public decimal dCaptiveEnergy { get; set; }
        public decimal dNonCaptiveEnergy { get; set; }
        public double dCrossSubsidyCharges { get; set; }
        public double dOpenAccessConsumed { get; set; }
        public int iRebateId { get; set; }
        public double dWheelingCaptiveTaxRate { get; set; }
        public double dHTSurChargeRegenRate { get; set; }
        public double dAdditionalChargesEnergyProcuredRate { get; set; }
        public double dWheeledEnergyCaptiveTax { get; set; }
        public double dAdditionalChargesNonCaptiveRegenrators { get; set; }
        public double dAdditionalChargesEnergyProcuredAmount { get; set; }
        public int ClientCode { get; set; }
    }
}
