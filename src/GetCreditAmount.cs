/*
 * Combines credit adjustments into one rebate figure and records how much the printed adjustment
 * changes.
 */
using System;


namespace ZALDENIX.CALCULATION             
{
    public class GetCreditAmount
    {
        public clsGetCreditAmount objclsGetCreditAmount;


        public GetCreditAmount CalculateCreditAmount(GetCreditAmount objGetCreditAmount)
        {
            objclsGetCreditAmount = objGetCreditAmount.objclsGetCreditAmount;

            double temp = 0.00;
            try
            {
                // Only tariffs 313 and 323 subtract the sum of FinalFC, EC, FAC and Tax, which is
                // also stored as dOffclightamnt. Other tariffs subtract nothing and leave
                // dOffclightamnt untouched.
                if (objclsGetCreditAmount.TariffCode == 313 || objclsGetCreditAmount.TariffCode == 323)
                {
                    temp = objclsGetCreditAmount.FinalFC + objclsGetCreditAmount.EC + objclsGetCreditAmount.FAC
                             + objclsGetCreditAmount.Tax;
                    objclsGetCreditAmount.dOffclightamnt = temp;
                }

                double temp1 = 0.00;
                // For example, CCBCreditAdj 10, CreditorRebate 50, no tariff sum and DLAdjustment
                // 5 give 55.
                temp1 = objclsGetCreditAmount.CCBCreditAdj + objclsGetCreditAmount.CreditorRebate - temp - objclsGetCreditAmount.DLAdjustment;

                temp1 = Convert.ToDouble(temp1.ToString("0##.##"));
                // Both CreditorRebate and AdjforPrint are replaced, so a second call starts from
                // the adjusted values. With AdjforPrint 20 coming in, the example leaves 55 - 20 =
                // 35.
                objclsGetCreditAmount.CreditorRebate = temp1;
                objclsGetCreditAmount.AdjforPrint = temp1 - objclsGetCreditAmount.AdjforPrint;
                objGetCreditAmount.objclsGetCreditAmount = objclsGetCreditAmount;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return objGetCreditAmount;
        }
    }
}
