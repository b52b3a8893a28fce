using System;
using System.Collections.Generic; //Provides the List class definition information.
using System.Data; // Provides access to classes that represent the ADO.NET architecture. 
using Npgsql;
using ZALDENIX.PGSQL.DAL;

namespace ZALDENIX.CALCULATION
{
   
    /// <summary>
    /// Inputs and outputs for CalculateGOKSubsidy. GOKforPrint accumulates across calls, and
    /// GOKAmnt holds only the last amount.
    /// </summary>
    public class clsGetGOKSubsidy
    {
        public int TariffCode { get; set; }
        public double Units { get; set; }
        public double MCUnits { get; set; }
        public double BM { get; set; }
        public double EC { get; set; }
        public double FAC { get; set; }
        public double Revised_tariff_diff { get; set; }
        public double Rebate { get; set; }
        public double GOKAmnt { get; set; }
        public double GOKforPrint { get; set; }
        public int GJ_is_eligible { get; set; }
        public int ClientCode { get; set; }
  

    }

    public class GetGOKSubsidy //class start
    {

        public clsGetGOKSubsidy objclsGetGOKSubsidy;

        //  CalculationOfGOKSubsidy: Function is used to calculate GOK subsidy .
        public GetGOKSubsidy CalculateGOKSubsidy(GetGOKSubsidy objGetGOKSubsidy)
        {

            objclsGetGOKSubsidy = objGetGOKSubsidy.objclsGetGOKSubsidy;
            double gok = 0;
            double tttUnits = 0;
            try
            {
                tttUnits = objclsGetGOKSubsidy.Units + objclsGetGOKSubsidy.MCUnits;

                // The subsidy applies for tariffs 410 and 412, and for tariff 110 of client 100,
                // not GJ-eligible, with 40 units or fewer per BM. Example: 70 units plus 10
                // MCUnits over a BM of 2 gives 40, which gets the subsidy.
                if (!(((objclsGetGOKSubsidy.GJ_is_eligible == 1) || objclsGetGOKSubsidy.TariffCode != 110 || objclsGetGOKSubsidy.ClientCode != 100 || !((tttUnits / objclsGetGOKSubsidy.BM) <= 40)) && objclsGetGOKSubsidy.TariffCode != 410) || objclsGetGOKSubsidy.TariffCode == 412)
                {
                    // Subsidy = EC + FAC + tariff difference − rebate. Example: 100 + 5 + 0 − 3 =
                    // 102.
                    gok = ((objclsGetGOKSubsidy.EC + objclsGetGOKSubsidy.FAC) + objclsGetGOKSubsidy.Revised_tariff_diff) - (objclsGetGOKSubsidy.Rebate);
                }
                objclsGetGOKSubsidy.GOKAmnt = gok;
                double popGOK = objclsGetGOKSubsidy.GOKforPrint;
                objclsGetGOKSubsidy.GOKforPrint = gok + objclsGetGOKSubsidy.GOKforPrint;
                
                objGetGOKSubsidy.objclsGetGOKSubsidy = objclsGetGOKSubsidy;
            }
            catch (Exception e)
            {
                // Rethrowing with "throw e" resets the exception's stack trace to this line.
                throw e;
            }
            return objGetGOKSubsidy;
        }


    }
}//class end
