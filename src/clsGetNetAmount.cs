/*
 * Holds the figures that go into a bill's net amount as one record: charges, adjustments, arrears
 * and their tax, TDS figures, and result fields such as NetAmount and FinalNetAmount. Every member
 * is an auto-implemented property with a public getter and setter, and none holds logic, so all
 * arithmetic that combines them happens in code that fills and reads this record.
 */
using System.Collections.Generic; //Provides the List class definition information.
using System.Data; // Provides access to classes that represent the ADO.NET architecture. 
using Npgsql;
using ZALDENIX.PGSQL.DAL;

namespace ZALDENIX.CALCULATION 
{
  /// <summary>
  /// All amounts are double and start at 0 until set, so a sum of them carries binary
  /// floating-point rounding unless it is rounded explicitly.
  /// </summary>
  public class clsGetNetAmount
  {
      /// <summary>
      /// The meter status is kept as text, the same form as the status values compared in the duty
      /// calculation, such as "2" or "35".
      /// </summary>
      public string sCurMnthMeterStatus { get; set; }
      public double RebateforPrint { get; set; }
      public double Rebate { get; set; }
      public double EC { get; set; }
      public double FAC { get; set; }
      public double FC { get; set; }
      public double Tax { get; set; }
      public double RecordedBMD { get; set; }
      public double PFPenality { get; set; }
      public double Interest { get; set; }
      public double Others { get; set; }
      public double Revised_tariff_diff { get; set; }
      public double TODCharges { get; set; }
      public double PromptPayment { get; set; }
      public double RuralRebate { get; set; }
      public double dSundryCharges { get; set; }
      public double dVigilanceCharges { get; set; }
      public double dDandRFeeCharges { get; set; }
      public double dDisputeCharges { get; set; }
      public double dCrossSubsidyCharges { get; set; }
      public double dAdditionalChargesNonCaptiveRegenrators { get; set; }
      public double dWheeledEnergyCaptiveTax { get; set; }
      public double dAdditionalChargesEnergyProcuredAmount { get; set; }
      public double dPayableforConsumer { get; set; }
      public double CurrentBillAmnt { get; set; }
      public double Arrears { get; set; }
      public double dArrearsTax { get; set; }
      public double dOLDArrearsTaxInterest { get; set; }
      public double dOLDArrearsTax { get; set; }                     
      public double AdjforPrint { get; set; }
      public double MD_CGST { get; set; }
      public double MD_SGST { get; set; }
      public double GOKforPrint { get; set; }
      public double INTOnDep { get; set; }
      public double RoundoffAmnt { get; set; }
      public double NetAmount { get; set; }
      public double ConsumptionCharges { get; set; }
      public double BillAmount { get; set; }
      public double GJ_SUBSIDY_AMNT { get; set; }
      public double LastRoundOffAmt { get; set; }
      public double ElectricityDuty { get; set; }
      /// <summary>
      /// ClientCode is an int, like the codes 100 and 200 that the duty calculation branches on.
      /// </summary>
      public int ClientCode { get; set; }
      public double FinalNetAmount { get; set; }
      public double ConsCredit { get; set; }
      public double EED { get; set; }
      public double EEC { get; set; }
      public double TMCCharges { get; set; }
      public double Misc_TCS_Amt { get; set; }
      public double InstallmentAmt { get; set; }
      public double CheckBounceAmt { get; set; }
      public double ECSubsidy { get; set; }
      public double TariffDiffAmount { get; set; }
      public double TariffDiffEMIAmount { get; set; }
      public double tdsDeclaredAmount { get; set; }
      public double tdsActualAmount { get; set; }
      public double tdsAmount { get; set; }
      public double tdsCurrentMonth { get; set; }
      /// <summary>
      /// isTDS is the only bool and defaults to false until set.
      /// </summary>
      public bool isTDS { get; set; } 
  }

}//class end
