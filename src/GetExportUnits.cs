/*
 * Computes a consumer's export units from previous and present readings according to the meter
 * status, then multiplies them by MeterConstantSecondary. Client code 100, and client code 200 in
 * the LT category, use the kWh readings; client code 200 in the HT category uses the kVAh pair
 * instead. Status 5 is treated as a register rollover, status 3 or 28 as a plain difference, and
 * any other status falls back to AverageUnits. Any other client or category returns 0.
 */
using System;
namespace ZALDENIX.CALCULATION
{
    #region MemberClasses
    /// <summary>
    /// Input only; CalculateExpUnits reads these fields and changes none of them.
    /// </summary>
    public class clsGetExportUnits
    {
        public string sCurMnthMeterStatus { get; set; }
        public double dExpPreviousReading { get; set; }
        public double dExpPreviousReadingKVAH { get; set; }
        public double dExpPresentReadingKVAh { get; set; }
        public double dExpPresentReading { get; set; }
        public double AverageUnits { get; set; }
        public double MeterConstantSecondary { get; set; }
        public string TariffCategory { get; set; }
        public int clientCode { get; set; }
    }
    public static class GetExportUnits
    {
        public static double CalculateExpUnits(clsGetExportUnits objclsGetExportUnits)
        {
            double dExpUnits = 0;
            try
            {
                if (objclsGetExportUnits.clientCode == 100 || (objclsGetExportUnits.clientCode == 200 && objclsGetExportUnits.TariffCategory == "LT"))
                {
                    string sCurMeterStatus = objclsGetExportUnits.sCurMnthMeterStatus;
                    // sCurMnthMeterStatus must be set before the call, since Equals is called on
                    // it.
                    if (sCurMeterStatus.Equals("5"))
                    {
                        // Rollover: the register's upper bound is taken as 1 followed by as many
                        // zeros as the previous reading has characters (the rule GetUnits uses).
                        // For a previous reading of 9950 and a present reading of 30, that gives
                        // 10000-9950+30=80. Any fractional digits lengthen the string and shift
                        // the bound.
                        int length = Convert.ToString(objclsGetExportUnits.dExpPreviousReading).Length;
                        string tmpstr = "1";

                        tmpstr = tmpstr.PadRight(length + 1, '0');

                        double dExpIR = Convert.ToDouble(tmpstr);
                        double dExpTotalUsed = dExpIR - objclsGetExportUnits.dExpPreviousReading;

                        double cur = dExpTotalUsed + objclsGetExportUnits.dExpPresentReading;
                        dExpUnits = cur;
                    }
                    else if (sCurMeterStatus.Equals("3") || sCurMeterStatus.Equals("28"))
                    {

                        // A previous reading of 1200 and a present reading of 1250 give 50, which
                        // a MeterConstantSecondary of 2 turns into 100.
                        dExpUnits = objclsGetExportUnits.dExpPresentReading - objclsGetExportUnits.dExpPreviousReading;
                    }
                    else
                    {
                        // Average units are still multiplied by the secondary meter constant on
                        // return.
                        dExpUnits = objclsGetExportUnits.AverageUnits;
                    }
                }
                else if (objclsGetExportUnits.clientCode == 200 && objclsGetExportUnits.TariffCategory == "HT")
                {
                    string sCurMeterStatus = objclsGetExportUnits.sCurMnthMeterStatus;
                    if (sCurMeterStatus.Equals("5"))
                    {
                        // Same rollover rule as the kWh branch, applied to the kVAh readings.
                        int length = Convert.ToString(objclsGetExportUnits.dExpPreviousReadingKVAH).Length;
                        string tmpstr = "1";

                        tmpstr = tmpstr.PadRight(length + 1, '0');

                        double dExpIRKVAH = Convert.ToDouble(tmpstr);
                        double dExpTotalUsed = dExpIRKVAH - objclsGetExportUnits.dExpPreviousReadingKVAH;

                        double cur = dExpTotalUsed + objclsGetExportUnits.dExpPresentReadingKVAh;
                        dExpUnits = cur;
                    }
                    else if (sCurMeterStatus.Equals("3") || sCurMeterStatus.Equals("28"))
                    {

                        dExpUnits = objclsGetExportUnits.dExpPresentReadingKVAh - objclsGetExportUnits.dExpPreviousReadingKVAH;
                    }
                    else
                    {
                        dExpUnits = objclsGetExportUnits.AverageUnits;
                    }
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            return (dExpUnits * objclsGetExportUnits.MeterConstantSecondary);
        }
    }
    #endregion
}
