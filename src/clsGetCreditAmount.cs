/*
 * Carries bill components into CalculateCreditAmount, which reads them and rewrites CreditorRebate
 * and AdjforPrint.
 */
namespace ZALDENIX.CALCULATION
{
    public class clsGetCreditAmount
    {
        public int TariffCode { get; set; }

        public double EC { get; set; }

        public double FAC { get; set; }

        public double FinalFC { get; set; }

        public double Tax { get; set; }

        public double dOffclightamnt { get; set; }

        public double CCBCreditAdj { get; set; }

        /// <summary>
        /// Used as an input to the rebate sum and then replaced by its result.
        /// </summary>
        public double CreditorRebate { get; set; }

        public double DLAdjustment { get; set; }

        /// <summary>
        /// On output, the new rebate minus this field's incoming value.
        /// </summary>
        public double AdjforPrint { get; set; }
    }
}
