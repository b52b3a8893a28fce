/*
 * Carries a meter status and amounts into CalcDLAdjustment, which rewrites DLAdjustment and
 * possibly DLAmount.
 */
namespace ZALDENIX.CALCULATION
{
    public class clsGetDLAdjustments
    {
        public string sCurMnthMeterStatus { get; set; }

        public double DLAmount { get; set; }

        public double DLAdjustment { get; set; }

        public double OriginalDLAdjustment { get; set; }
    }
}
