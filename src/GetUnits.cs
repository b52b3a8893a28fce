/*
 * Works out billed units for a consumer in three stages. First comes a reading- or average-based
 * figure chosen by meter status, then an optional load-based replacement for certain tariff codes,
 * then additional units and a division by 0.9 under some flags. Status 5 is a register rollover,
 * and statuses 3, 28 and 36 a reading difference adjusted for meter-test units. Other statuses
 * fall back to AverageUnits or 0. The result is returned and the input object is left unchanged.
 */
using ZALDENIX.PGSQL.DAL;
using Npgsql;
using System;

namespace ZALDENIX.CALCULATION
{
    #region MemberClasses
    public class clsGetUnits
    {
        public string sCurMnthMeterStatus { get; set; }
        public double IR { get; set; }
        public double FR { get; set; }
        public double AverageUnits { get; set; }
        public double Load { get; set; }
        public double LoadFactor { get; set; }
        public int ClientCode { get; set; }
        public int TariffCode { get; set; }
        public int KW_KVAH_FLAG { get; set; }
        public int Mtr_Connected { get; set; }
        public string TariffCategory { get; set; }
        public double Units { get; set; }
        public string FeederType { get; set; }
        public double MeterConstant { get; set; }
        public double additionalUnit { get; set; } = 0;
        public double Mtrtest_units { get; set; }
        public double Mtrtest_avg_units { get; set; }
    }

    public static class GetUnits
    {
        public static double CalculateUnits(clsGetUnits objclsGetUnits)
        {
            double dUnits = 0;
            try
            {
                if (objclsGetUnits.sCurMnthMeterStatus.Equals("5"))
                {
                    // Rollover bound here is 1 followed by as many zeros as the rounded IR has
                    // digits. An IR of 9950 gives 10000, so with an FR of 30 it is
                    // 10000-9950+30=80 before the meter constant. The export rollover rule is the
                    // same.
                    int length = Convert.ToString(Math.Round(objclsGetUnits.IR)).Length;
                    string tmpstr = "1";

                    tmpstr = tmpstr.PadRight(length + 1, '0');

                    double dIR = Convert.ToDouble(tmpstr);
                    double dTotalUsed = dIR - objclsGetUnits.IR;

                    double cur = dTotalUsed + objclsGetUnits.FR;
                    dUnits = cur * objclsGetUnits.MeterConstant;
                }
                else if (objclsGetUnits.sCurMnthMeterStatus.Equals("3") || objclsGetUnits.sCurMnthMeterStatus.Equals("28") || objclsGetUnits.sCurMnthMeterStatus.Equals("36"))
                {

                    dUnits = (objclsGetUnits.FR - objclsGetUnits.IR) * objclsGetUnits.MeterConstant;
                    // Meter-test units are taken off and their averaged replacement added, so 500
                    // read units, 40 test units and 25 test average give 485.
                    dUnits = dUnits - objclsGetUnits.Mtrtest_units + objclsGetUnits.Mtrtest_avg_units;
                }
                else
                {
                    // Client code 200 bills 0 for statuses 1, 15 and 34; every other case here
                    // takes AverageUnits as it is, without the meter constant.
                    if ((objclsGetUnits.ClientCode == 200) && ((objclsGetUnits.sCurMnthMeterStatus.Equals("1") || objclsGetUnits.sCurMnthMeterStatus.Equals("34")) || objclsGetUnits.sCurMnthMeterStatus.Equals("15")))
                    {
                        dUnits = 0;
                    }
                    else
                    {
                        dUnits = objclsGetUnits.AverageUnits;
                    }
                }

                // Client code 200 on tariff 642, or any client on tariff 332, replaces the figure
                // above with a load-based estimate. Rural and urban loads below 1 get 360 or 720
                // times LoadFactor. Any other load or feeder type gets 720 times Load times
                // LoadFactor, so a load of 2 at factor 0.5 gives 720.
                if ((objclsGetUnits.ClientCode == 200 && objclsGetUnits.TariffCode == 642) || objclsGetUnits.TariffCode == 332)
                {
                    objclsGetUnits.Load = objclsGetUnits.Load;
                    if (objclsGetUnits.FeederType == "RURAL" && objclsGetUnits.Load < 1)
                    {
                        dUnits = (360 * objclsGetUnits.LoadFactor);
                    }
                    else if (objclsGetUnits.FeederType == "URBAN" && objclsGetUnits.Load < 1)
                    {
                        dUnits = (720 * objclsGetUnits.LoadFactor);
                    }
                    else
                    {
                        dUnits = (720 * objclsGetUnits.Load * objclsGetUnits.LoadFactor);
                    }
                }


                if (objclsGetUnits.additionalUnit != 0)
                {
                    // Additional units are added after the tariff estimate, so the estimate does
                    // not overwrite them.
                    dUnits = dUnits + objclsGetUnits.additionalUnit;
                }
                if ((objclsGetUnits.ClientCode == 200 && objclsGetUnits.KW_KVAH_FLAG == 2) && ((objclsGetUnits.TariffCode == 941 || objclsGetUnits.TariffCategory == "HT")))
                {
                    // Dividing by 0.9 raises 900 units to 1000 for client code 200 with flag 2 on
                    // tariff 941 or in the HT category.
                    dUnits /= 0.9;
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            return dUnits;
        }
    }
    #endregion
}
