/*
 * Builds a consumer's final payable amount on one clsGetNetAmount object. It adds current-month
 * charges and surcharges, subtracts credits, and records the current-month subtotal. It then adds
 * arrears, installments and adjustments, derives tax deducted at source from the current-month
 * part only, and rounds to a whole amount. CalcNetAmount takes that object from the argument,
 * writes every result back into it, and returns the argument. Client 100 also gets recorded-demand
 * and TOD charges and is rounded to the nearest whole amount; other clients are rounded up.
 */
using System;
using ZALDENIX.PGSQL.DAL;
using Npgsql;
using System.Configuration;

namespace ZALDENIX.CALCULATION
{
    public class GetNetAmount
    {
        public clsGetNetAmount objclsGetNetAmount;
        
        /// <summary>
        /// The argument must already carry a populated objclsGetNetAmount; a null one surfaces as a
        /// NullReferenceException through the rethrow in the catch block.
        /// </summary>
        public GetNetAmount CalcNetAmount(GetNetAmount objGetNetAmount)
        {
            objclsGetNetAmount = objGetNetAmount.objclsGetNetAmount;
            double NetAmnt = 0,RoundoffNetAmount=0;
            try
            {
                // Meter status codes 1, 34 and 15 clear both rebate fields. Neither field enters
                // the sums below, so this only changes what the object carries afterwards.
                if (objclsGetNetAmount.sCurMnthMeterStatus == "1" || objclsGetNetAmount.sCurMnthMeterStatus == "34" || objclsGetNetAmount.sCurMnthMeterStatus == "15")
                {
                    objclsGetNetAmount.RebateforPrint = 0;
                    objclsGetNetAmount.Rebate = 0;
                }

                NetAmnt = objclsGetNetAmount.BillAmount + objclsGetNetAmount.PFPenality + objclsGetNetAmount.Interest +
                          objclsGetNetAmount.Revised_tariff_diff - objclsGetNetAmount.PromptPayment + 
                          objclsGetNetAmount.EED + objclsGetNetAmount.EEC + objclsGetNetAmount.TMCCharges 
                          -
                          objclsGetNetAmount.Misc_TCS_Amt +
                          objclsGetNetAmount.CheckBounceAmt - objclsGetNetAmount.ECSubsidy;

                if (objclsGetNetAmount.ClientCode == 100 )
                {
                    NetAmnt = NetAmnt + objclsGetNetAmount.RecordedBMD + objclsGetNetAmount.TODCharges;
                }
                NetAmnt = NetAmnt + objclsGetNetAmount.dSundryCharges + objclsGetNetAmount.dVigilanceCharges + objclsGetNetAmount.dDandRFeeCharges + objclsGetNetAmount.dDisputeCharges;
                // The custom format "0##.##" rounds to at most two decimals, so 1234.567 becomes
                // 1234.57. The charges added on the next line are summed after this cut and are
                // not rounded here.
                NetAmnt = Convert.ToDouble(NetAmnt.ToString("0##.##"));
                NetAmnt = NetAmnt + objclsGetNetAmount.dCrossSubsidyCharges + objclsGetNetAmount.dAdditionalChargesNonCaptiveRegenrators + objclsGetNetAmount.dWheeledEnergyCaptiveTax + objclsGetNetAmount.dAdditionalChargesEnergyProcuredAmount;

                if (objclsGetNetAmount.dPayableforConsumer > 0)
                {
                    NetAmnt = NetAmnt - objclsGetNetAmount.dPayableforConsumer;
                }

                // This snapshot is taken after the consumer payable is deducted and before
                // arrears, installments and deposit interest are applied. That makes it the base
                // for the TDS figure below.
                objclsGetNetAmount.CurrentBillAmnt = NetAmnt;
                NetAmnt = NetAmnt + objclsGetNetAmount.Arrears + objclsGetNetAmount.dArrearsTax + objclsGetNetAmount.dOLDArrearsTaxInterest + objclsGetNetAmount.dOLDArrearsTax +
                          objclsGetNetAmount.AdjforPrint + objclsGetNetAmount.MD_CGST + objclsGetNetAmount.MD_SGST + objclsGetNetAmount.InstallmentAmt - objclsGetNetAmount.GOKforPrint - objclsGetNetAmount.INTOnDep;
                NetAmnt = NetAmnt + objclsGetNetAmount.TariffDiffEMIAmount;
                NetAmnt = NetAmnt + objclsGetNetAmount.Others;

                if(objclsGetNetAmount.isTDS==true)
                {
                    // AppSettings returns null for a missing key, so the rate falls back to 0.001;
                    // a current bill of 5000 then gives tdsAmount 5.00. The string is parsed with
                    // the current culture.
                    double tdsValue = Convert.ToDouble(ConfigurationManager.AppSettings["TDSPERBILLING"] ?? "0.001");
                    objclsGetNetAmount.tdsAmount = objclsGetNetAmount.tdsCurrentMonth = Convert.ToDouble((tdsValue * objclsGetNetAmount.CurrentBillAmnt).ToString("0##.##"));
                }
                 
                if(objclsGetNetAmount.ClientCode==100)
                {
                    // Multiplying by 100 and dividing by 100 leaves the value as it was, so this
                    // rounds to a whole number with halves away from zero. For example, 1234.50
                    // gives 1235 with RoundoffAmnt 0.50, and 1234.40 gives 1234 with RoundoffAmnt
                    // -0.40.
                    RoundoffNetAmount = Math.Round(NetAmnt * 100 / 100, 0, MidpointRounding.AwayFromZero);
                    objclsGetNetAmount.RoundoffAmnt = RoundoffNetAmount - NetAmnt;
                    RoundoffNetAmount = Convert.ToDouble(RoundoffNetAmount.ToString("0##.##"));
                    objclsGetNetAmount.FinalNetAmount = RoundoffNetAmount;
                    objclsGetNetAmount.RoundoffAmnt = Math.Round(objclsGetNetAmount.RoundoffAmnt, 2, MidpointRounding.AwayFromZero);
                }
                else
                {
                    // Other clients always round the two-decimal amount up. 1234.10 gives
                    // FinalNetAmount 1235 and RoundoffAmnt 0.90.
                    RoundoffNetAmount = Convert.ToDouble(NetAmnt.ToString("0##.##"));
                    objclsGetNetAmount.FinalNetAmount = Math.Ceiling(RoundoffNetAmount);
                    objclsGetNetAmount.RoundoffAmnt = objclsGetNetAmount.FinalNetAmount - RoundoffNetAmount;
                }
                
                // For client 100 this is the whole rounded amount. For other clients it is the
                // two-decimal amount from before the ceiling, so NetAmount and FinalNetAmount
                // differ there.
                objclsGetNetAmount.NetAmount = RoundoffNetAmount;
                objGetNetAmount.objclsGetNetAmount = objclsGetNetAmount;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return objGetNetAmount;
        }
    }
}
