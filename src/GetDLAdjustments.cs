/*
 * Sets DLAdjustment from DLAmount for a few listed meter statuses and to zero for every other
 * status, rounding the result to cents.
 */
using System;
using ZALDENIX.PGSQL.DAL;
using Npgsql;


namespace ZALDENIX.CALCULATION            
{
    public class GetDLAdjustments
    {
        public clsGetDLAdjustments objclsGetDLAdj;

        public GetDLAdjustments CalcDLAdjustment(GetDLAdjustments objGetDLAdj)
        {
            objclsGetDLAdj = objGetDLAdj.objclsGetDLAdj;
            double DLAdjustment = 0.00;
            try
            {
                // Statuses are compared as exact strings, so a null or padded status matches none
                // of them.
                if (objclsGetDLAdj.sCurMnthMeterStatus == "3" || (objclsGetDLAdj.sCurMnthMeterStatus == "28") ||
                    (objclsGetDLAdj.sCurMnthMeterStatus == "5") || (objclsGetDLAdj.sCurMnthMeterStatus == "36"))
                {
                    // A positive OriginalDLAdjustment replaces DLAmount first, so the object also
                    // leaves with DLAmount changed.
                    if (objclsGetDLAdj.OriginalDLAdjustment > 0)
                    {
                        objclsGetDLAdj.DLAmount = objclsGetDLAdj.OriginalDLAdjustment;
                    }
                    DLAdjustment = objclsGetDLAdj.DLAmount;
                    objclsGetDLAdj.DLAdjustment = DLAdjustment;
                }
                // Outside the listed statuses this value is still 0, so any incoming DLAdjustment
                // is overwritten with 0.
                DLAdjustment = Convert.ToDouble(DLAdjustment.ToString("0##.##"));
                objclsGetDLAdj.DLAdjustment = DLAdjustment;
                objGetDLAdj.objclsGetDLAdj = objclsGetDLAdj;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return objGetDLAdj;
        }
    }
}
