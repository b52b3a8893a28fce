/*
 * Computes tax on energy charges for one bill on a clsGetTax object. CalcTax may move tariff 110
 * to 212 based on units per BM. It skips exempt cases, then fetches the tax rate for the tariff
 * and picks a taxable base from EC, TOD amounts, wheeled open-access consumption or SRFTP energy.
 * Finally it rounds the tax to two decimals. GetTAXDetails supplies the rate from the
 * billgeneration_gettax command.
 */
using System;
using ZALDENIX.PGSQL.DAL;
using System.Data;
using Npgsql;
using System.Configuration;

namespace ZALDENIX.CALCULATION
{
    public class GetTax
    {
        public clsGetTax objclsGetTax;
       
        public GetTax CalcTax(GetTax objGetTax)
        {
            objclsGetTax = objGetTax.objclsGetTax;
            try
            {
                DataTable dt = new DataTable();

                // The tariff change is written to the shared object, so callers see 212
                // afterwards. For example, 90 units with BM 2 gives 45 per share, which is above
                // 40, so the consumer is taxed as 212 with the exemption cleared.
                if (objclsGetTax.TariffCode == 110 && (objclsGetTax.Units / objclsGetTax.BM) > 40)
                {
                    objclsGetTax.TariffCode = 212;
                    objclsGetTax.TaxExcept = 0;
                }
                // Tariffs 110, 410 and 412 and any nonzero TaxExcept skip the whole block. In that
                // case Tax keeps its incoming value and is not rounded.
                if (objclsGetTax.TaxExcept == 0 && objclsGetTax.TariffCode != 110 && objclsGetTax.TariffCode != 410 && objclsGetTax.TariffCode != 412)
                {
                    dt = GetTAXDetails(objclsGetTax.TariffCode);
                    if (dt.Rows.Count > 0)
                    {
                        objclsGetTax.TaxRate = Convert.ToDouble(dt.Rows[0]["TAX"]);

                        // With TODFlag 1, the base adds on-peak and off-peak amounts to EC. For
                        // example, EC 1000, on-peak 200 and off-peak 100 at rate 0.09 gives Tax
                        // 117.00.
                        if (objclsGetTax.TODFlag == 1)
                        {
                            objclsGetTax.Tax = (objclsGetTax.EC + objclsGetTax.TODONPeakAmount + objclsGetTax.TODOffPeakAmount) * objclsGetTax.TaxRate;
                            objclsGetTax.ECTOD = objclsGetTax.EC + objclsGetTax.TODONPeakAmount + objclsGetTax.TODOffPeakAmount;
                        }
                        else
                        {
                            objclsGetTax.Tax = objclsGetTax.EC * objclsGetTax.TaxRate;
                            objclsGetTax.EC_HIG_LOW = objclsGetTax.EC;
                        }

                        // Later bases override earlier ones in this order: wheeled open-access
                        // consumption, then SRFTP energy. Both add the TOD amounts even when
                        // TODFlag is 0. A positive secondary net consumption inside the SRFTP
                        // branch returns the base to EC.
                        if (objclsGetTax.dECTaxWheeledOAConsum > 0)
                        {
                            objclsGetTax.Tax = (objclsGetTax.dECTaxWheeledOAConsum + objclsGetTax.TODONPeakAmount + objclsGetTax.TODOffPeakAmount) * objclsGetTax.TaxRate;
                            objclsGetTax.ECTOD = objclsGetTax.dECTaxWheeledOAConsum + objclsGetTax.TODONPeakAmount + objclsGetTax.TODOffPeakAmount;
                        }
                        if (objclsGetTax.dECTaxSRFTP > 0)
                        {
                            objclsGetTax.Tax = (objclsGetTax.dECTaxSRFTP + objclsGetTax.TODONPeakAmount + objclsGetTax.TODOffPeakAmount) * objclsGetTax.TaxRate;
                            objclsGetTax.ECTOD = objclsGetTax.dECTaxSRFTP + objclsGetTax.TODONPeakAmount + objclsGetTax.TODOffPeakAmount;

                            if (objclsGetTax.dNetConsumptionSecondary > 0)
                            {
                                objclsGetTax.Tax = (objclsGetTax.EC + objclsGetTax.TODONPeakAmount + objclsGetTax.TODOffPeakAmount) * objclsGetTax.TaxRate;
                                objclsGetTax.ECTOD = objclsGetTax.EC + objclsGetTax.TODONPeakAmount + objclsGetTax.TODOffPeakAmount;
                            }
                        }
                    }
                    // If no tax row was found, this still rounds the incoming Tax to cents.
                    objclsGetTax.Tax = Math.Round((objclsGetTax.Tax) * 100, 0, MidpointRounding.AwayFromZero) / 100;
                    string.Format("{0:0.##}", objclsGetTax.Tax);
                    objclsGetTax.Tax = Convert.ToDouble((objclsGetTax.Tax).ToString("0##.##"));
                    objGetTax.objclsGetTax = objclsGetTax;
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }
            return objGetTax;
        }
        /// <summary>
        /// Runs billgeneration_gettax with the tariff code; the caller reads the TAX column from
        /// the first row.
        /// </summary>
        public DataTable GetTAXDetails(int tariff_code)
        {
            try
            {
                PGSqlConnection slavedb = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");

                NpgsqlCommand objNpgsqlCommand = new NpgsqlCommand("billgeneration_gettax");
                objNpgsqlCommand.Parameters.AddWithValue("stariffcode", tariff_code);
                DataTable dt = slavedb.FetchDataTable(objNpgsqlCommand);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
    public class clsGetTax
    {
        public double BM { get; set; }
        public int TariffCode { get; set; }
        public double EC { get; set; }
        public double Units { get; set; }
        public int TODFlag { get; set; }
        public int TaxExcept { get; set; }
        public double Tax { get; set; }
        public double TaxRate { get; set; }
        public double ECTOD { get; set; }
        public double EC_HIG_LOW { get; set; }
        public double TODONPeakAmount { get; set; }
        public double TODOffPeakAmount { get; set; }
        public double dECTaxWheeledOAConsum { get; set; }
        public double dECTaxSRFTP { get; set; }
        public double dNetConsumptionSecondary { get; set; }
    }

}
