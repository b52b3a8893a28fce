/*
 * Carries one CT_PT rate lookup; the two reading days are date strings parsed with the current
 * culture.
 */
namespace ZALDENIX.CALCULATION
{
    public class clsGetCTPT
    {
        public int CT_PT_ID { get; set; }

        public int BillDays { get; set; }

        public string ReadingDay { get; set; }

        public string PreviousReadingDay { get; set; }

        /// <summary>
        /// On output, the last matched rate times BM, rounded to two decimals.
        /// </summary>
        public double CT_PT_Amount { get; set; }

        public double BM { get; set; }
    }
}
