/*
 * Works out the energy charge for one account: it first derives billable units, then prices them
 * period by period against tariff slabs held in PostgreSQL stored procedures. Unit derivation
 * depends on meter status, tariff and client code. The units are then reduced or increased for
 * open access, wheeled energy, assessed units, secondary and sub-meter consumption, net
 * generation, multiple connections, the HT 3% uplift and VEU. CalculateEC drives the whole run.
 * For each tariff period row, GetECCharges prices the units into lstECSlabDetails, and
 * UpdateECSlab scales those lines by the period's BM into lstECSlabDetailsTemp and FinalEC. A
 * single clsGetEC record is changed in place by every step, so each step sees the values left by
 * the one before it.
 */
using System;
using System.Collections.Generic;
using ZALDENIX.PGSQL.DAL;
using Npgsql;
using System.Configuration;
using System.Data;
using System.Globalization;

namespace ZALDENIX.CALCULATION
{
    /// <summary>
    /// Carries the working record and both slab lists between calls. GetECCharges and
    /// CalculateTwoMeterECUnits read this instance's own objclsGetEC (GJ_is_eligible, VEU) rather
    /// than the argument's record, so results depend on both being set.
    /// </summary>
    public class GetEC
    {
        /// <summary>
        /// Record being billed. Units, TariffCode, BM, EC and the BPL fields are overwritten as the
        /// calculation proceeds, so its values after a call are working values, not the caller's
        /// inputs.
        /// </summary>
        public clsGetEC objclsGetEC;
        /// <summary>
        /// Set by GetECCharges to the record it just priced. UpdateECSlab reads ClientCode,
        /// TariffCode and Is_permanent_flag from it and writes LastECRate, so GetECCharges must run
        /// before UpdateECSlab.
        /// </summary>
        public clsGetEC objclsGetECTemp;
        /// <summary>
        /// Accumulates the BM-scaled slab lines of every tariff period in a CalculateEC run. It is
        /// replaced with an empty list only when the units turned negative.
        /// </summary>
        public List<clsGetEC> lstECSlabDetailsTemp { get; set; } = new List<clsGetEC>();
        /// <summary>
        /// Unscaled slab lines written by GetECCharges for the current period; UpdateECSlab copies
        /// them out and then clears this list.
        /// </summary>
        public List<clsGetEC> lstECSlabDetails { get; set; } = new List<clsGetEC>();

        /// <summary>
        /// Sums billable units over lstMeterDetails, one meter at a time, using the same status, GJ
        /// and adjustment steps as the single-meter path of CalculateEC, and returns the sum minus
        /// VEU. Units on the shared record is overwritten per meter, so afterwards it holds only
        /// the last meter's figure. MCUnits zeroed by a deemed-status meter stays zero for the
        /// meters after it.
        /// </summary>
        public double CalculateTwoMeterECUnits(GetEC objGetEC)
        {
            double Units = 0;
            double dExtraUnitsTemp = 0; //for HT Consumers Only
            try
            {

                clsGetEC objclsGetEC = objGetEC.objclsGetEC;
                objclsGetEC.EC = 0;
                // NoofMonths queries the tariff date table on every call.
                double No_of_Months = NoofMonths(1, objclsGetEC.sReadingDate, objclsGetEC.Daydiff);
                double GjUnitsElgibility = 0.0;

                // BM and GJ_Units are captured before the loop so the per-connection division
                // further down starts from the original GJ_Units for every meter instead of
                // dividing an already divided value.
                double BM1 = objclsGetEC.BM;
                double GJUnits = objclsGetEC.GJ_Units;
                objclsGetEC.EC = 0;
                foreach (var item in objclsGetEC.lstMeterDetails)
                {
                    string MeterStatus = item.sCurMnthMeterStatus;
                    double Units1 = item.Units;
                    // The meter's units before any adjustment are its cap for GJ-eligible consumers.
                    GjUnitsElgibility = Units1;
                    // Status 2, 7, 35 or 37 (any tariff but 114) bills average units times BM plus
                    // MCUnits. The result is rounded to whole units for every client except 200.
                    // Example: AverageUnits 120.4, BM 2, MCUnits 10 gives 250.8, billed as 251 for
                    // client 100.
                    if ((MeterStatus.Equals("2") || MeterStatus.Equals("7") || MeterStatus.Equals("35") || MeterStatus.Equals("37")) && objclsGetEC.TariffCode != 114)
                    {
                        //OK Metering
                        if (objclsGetEC.ClientCode == 200)
                            objclsGetEC.Units = (item.AverageUnits * BM1) + objclsGetEC.MCUnits;
                        else
                            objclsGetEC.Units = Math.Round((item.AverageUnits * BM1) + objclsGetEC.MCUnits);
                    }
                    else if ((MeterStatus.Equals("1") || MeterStatus.Equals("15") || MeterStatus.Equals("34") || MeterStatus.Equals("28")) && objclsGetEC.TariffCode != 114)
                    {
                        //For deemed consumtion
                        if (objclsGetEC.ClientCode == 200)
                            objclsGetEC.Units = 0;
                        else {
                            if (objclsGetEC.ClientCode == 200)
                                objclsGetEC.Units = item.AverageUnits * BM1;
                            else
                                objclsGetEC.Units = Math.Round(item.AverageUnits * BM1);
                        }
                        objclsGetEC.MCUnits = 0;
                    }
                    else
                    {
                        //Regular Consumption
                        if (objclsGetEC.TariffCode == 114 || objclsGetEC.TariffCode == 332 || objclsGetEC.TariffCode == 642)
                            objclsGetEC.Units = Units1 + objclsGetEC.MCUnits;
                        else
                            objclsGetEC.Units = Units1 + objclsGetEC.MCUnits;
                    }
                    //for 642 client 200 no need to consider TOD slab for mulpilaction of BM
                    #region GJ elgibility
                    if (objclsGetEC.ClientCode == 200 && objclsGetEC.TariffCode == 642 || (objclsGetEC.TariffCode == 332))
                        objclsGetEC.Units = Units1 * objclsGetEC.BM;

                    #region GJ_is_eligibile
                    // The condition just above groups as (client 200 and tariff 642) or tariff
                    // 332, because && binds tighter than ||, so tariff 332 takes raw units times
                    // BM for every client.
                    if (objclsGetEC.GJ_is_eligible == 1)
                    {
                        // Units1 and GjUnitsElgibility hold the same value here, so for a
                        // GJ-eligible record Units ends equal to the meter's raw units whichever
                        // branch runs.
                        if ((objclsGetEC.Units >= GjUnitsElgibility))
                        {
                            objclsGetEC.Units = GjUnitsElgibility;
                        }
                        else
                        {
                            objclsGetEC.Units = Units1;
                        }
                    }
                    #endregion
                    #endregion
                    // The adjustment steps run only when units are positive, for any units on
                    // client 200, or for zero units on tariff 110 with client 100. Other cases go
                    // straight to the incentive block with Units as it stands.
                    if (objclsGetEC.Units > 0 || (objclsGetEC.Units <= 0 && objclsGetEC.ClientCode == 200)
                        || (objclsGetEC.Units == 0 && objclsGetEC.TariffCode == 110 && objclsGetEC.ClientCode == 100))

                    {
                        #region TOD Open Access Charges
                        // For client 100 with open-access consumption, the units become the sum of
                        // the four TOD billed consumptions and that sum is kept in
                        // OpenAccessUnits. Client 200 instead subtracts the open-access amount.
                        if (objclsGetEC.dOpenAccessConsumed > 0 && objclsGetEC.ClientCode == 100)
                        {
                            objclsGetEC.Units = objclsGetEC.dTODMorningBillConsp + objclsGetEC.dTODNormalBillConsp + objclsGetEC.dTODOnBillConsp + objclsGetEC.dTODOffBillConsp;
                            objclsGetEC.OpenAccessUnits = objclsGetEC.Units;
                        }
                        #region consider previous reading date openaccess consumtion
                        else if (objclsGetEC.dOpenAccessConsumed > 0 && objclsGetEC.ClientCode == 200)
                        {
                            objclsGetEC.Units = objclsGetEC.Units - objclsGetEC.dOpenAccessConsumed;
                        }
                        #endregion
                        #endregion

                        #region Wheeling Charges
                        // dTotalWheeledEnergy is a decimal, so Units is converted for the
                        // comparison. When wheeling exceeds the units the result is zero.
                        // Otherwise WheeledUnits records what is left: 500 units with 200 wheeled
                        // leaves 300 in both Units and WheeledUnits.
                        if (objclsGetEC.dTotalWheeledEnergy > 0)
                        {
                            if (objclsGetEC.dTotalWheeledEnergy > Convert.ToDecimal(objclsGetEC.Units))
                            {
                                objclsGetEC.Units = 0;
                            }
                            else
                            {
                                objclsGetEC.Units = objclsGetEC.Units - Convert.ToDouble(objclsGetEC.dTotalWheeledEnergy);
                                objclsGetEC.WheeledUnits = objclsGetEC.Units;
                            }
                        }
                        #endregion
                        #region Assessed Units
                        if (objclsGetEC.AssessedUnits > 0)
                        {
                            objclsGetEC.Units = objclsGetEC.Units + Convert.ToDouble(objclsGetEC.AssessedUnits);
                        }
                        #endregion
                        #region Secondary Net Consumption
                        // Together these two steps add 1.03 times the secondary net consumption.
                        // Example: 400 units with 100 secondary gives 400 + 3 + 100 = 503.
                        if (objclsGetEC.dNetConsumptionSecondary > 0)
                        {
                            objclsGetEC.Units = (objclsGetEC.dNetConsumptionSecondary * 0.03) + objclsGetEC.Units;
                            objclsGetEC.Units = objclsGetEC.dNetConsumptionSecondary + objclsGetEC.Units;


                        }
                        #endregion
                        #region Sub Meter Consumption
                        // The test is != 0, so a negative sub-meter value raises the units instead
                        // of lowering them.
                        if (objclsGetEC.dSubMeterConsumption != 0)
                        {
                            objclsGetEC.Units = objclsGetEC.Units - Convert.ToDouble(objclsGetEC.dSubMeterConsumption);
                        }
                        #endregion
                        #region Iss Reduction
                        // Net generation is subtracted only while consumption exceeds it,
                        // otherwise the units drop to zero. Client 100 uses dNetGeneration in any
                        // category, client 200 LT uses dNetGeneration, and client 200 HT uses
                        // dNetGenerationKVAH.
                        if (objclsGetEC.dNetGeneration > 0 && objclsGetEC.ClientCode == 100)
                        {
                            if (objclsGetEC.dNetConsumption > objclsGetEC.dNetGeneration)
                            {
                                objclsGetEC.Units = objclsGetEC.Units - Convert.ToDouble(objclsGetEC.dNetGeneration);
                            }
                            else
                            {
                                objclsGetEC.Units = 0;
                            }
                        }
                        else if ((objclsGetEC.dNetGeneration > 0 && objclsGetEC.ClientCode == 200 && objclsGetEC.TariffCategory == "LT"))
                        {
                            if (objclsGetEC.dNetConsumption > objclsGetEC.dNetGeneration)
                            {
                                objclsGetEC.Units = objclsGetEC.Units - Convert.ToDouble(objclsGetEC.dNetGeneration);
                            }
                            else
                            {
                                objclsGetEC.Units = 0;
                            }
                            if (objclsGetEC.dNetConsumption > objclsGetEC.dNetGeneration)     
                            {
                                Units1 = Units1 - Convert.ToDouble(objclsGetEC.dNetGeneration);
                            }
                        }
                        else if ((objclsGetEC.dNetGenerationKVAH > 0 && objclsGetEC.ClientCode == 200 && objclsGetEC.TariffCategory == "HT"))
                        {
                            if (objclsGetEC.dNetConsumption > objclsGetEC.dNetGenerationKVAH)
                            {
                                objclsGetEC.Units = objclsGetEC.Units - Convert.ToDouble(objclsGetEC.dNetGenerationKVAH);
                            }
                            else
                            {
                                objclsGetEC.Units = 0;
                            }
                            if (objclsGetEC.dNetConsumption > objclsGetEC.dNetGenerationKVAH)       
                            {
                                Units1 = Units1 - Convert.ToDouble(objclsGetEC.dNetGenerationKVAH);
                            }

                        }
                        // The reductions above can overshoot, so units are floored at zero before
                        // the connection split and the uplift.
                        if (objclsGetEC.Units < 0)
                        {
                            objclsGetEC.Units = 0;
                        }
                        #endregion
                        #region Multiple connections
                        // Units and GJ units are shared equally across connections: 900 units over
                        // 3 connections gives 300. CalculateEC later multiplies the priced EC back
                        // up by NoofConn.
                        if (objclsGetEC.NoofConn > 1)
                        {
                            objclsGetEC.Units = objclsGetEC.Units / objclsGetEC.NoofConn;
                            objclsGetEC.GJ_Units = GJUnits / objclsGetEC.NoofConn;
                        }
                        #endregion
                        // The 3% uplift checks the record's own current status, not this meter's.
                        // For HT, meter connected, client 200: with LTHT_Flag 0 all units rise 3%
                        // (1000 becomes 1030); otherwise only units above MCUnits do (1000 with
                        // MCUnits 200 becomes 1024).
                        if (objclsGetEC.sCurMnthMeterStatus != "35" && objclsGetEC.sCurMnthMeterStatus != "15" && objclsGetEC.sCurMnthMeterStatus != "7" &&
                           objclsGetEC.sCurMnthMeterStatus != "2" &&
                            objclsGetEC.TwoMeterFlag != 1)
                        {
                            if (objclsGetEC.TariffCategory == "HT" && objclsGetEC.Mtr_Connected == 1 && objclsGetEC.ClientCode == 200 && objclsGetEC.LTHT_Flag == 0)
                            {
                                dExtraUnitsTemp = objclsGetEC.Units * 0.03;
                                objclsGetEC.Units = objclsGetEC.Units + (objclsGetEC.Units * 0.03);
                            }
                            else if (objclsGetEC.TariffCategory == "HT" && objclsGetEC.Mtr_Connected == 1 && objclsGetEC.ClientCode == 200)
                                objclsGetEC.Units = objclsGetEC.Units + ((objclsGetEC.Units - objclsGetEC.MCUnits) * 0.03);
                        }

                        objclsGetEC.Units = objclsGetEC.Units;
                        //tea
                        if (objclsGetEC.TariffCode == 332)
                        {
                            // Tariff 332 ends with average units times BM, replacing every
                            // adjustment made above for this meter.
                            objclsGetEC.Units = item.AverageUnits * BM1;
                        }
                    }

                    #region TwoMeterClient Incentive
                    // This incentive sits outside the adjustment gate, so meters in status 3 or 5
                    // on two-meter accounts get the 3% uplift even when that gate was skipped.
                    if (objclsGetEC.TwoMeterFlag == 1 && (MeterStatus == "3" || MeterStatus == "5"))
                    {
                        if (objclsGetEC.TariffCategory == "HT" && objclsGetEC.Mtr_Connected == 1 && objclsGetEC.ClientCode == 200 && objclsGetEC.LTHT_Flag == 0)
                        {
                            dExtraUnitsTemp = objclsGetEC.Units * 0.03;
                            objclsGetEC.Units = objclsGetEC.Units + (objclsGetEC.Units * 0.03);
                        }
                        else if (objclsGetEC.TariffCategory == "HT" && objclsGetEC.Mtr_Connected == 1 && objclsGetEC.ClientCode == 200)
                            objclsGetEC.Units = objclsGetEC.Units + ((objclsGetEC.Units - objclsGetEC.MCUnits) * 0.03);
                    }
                    #endregion
                    Units += objclsGetEC.Units;
                }
            }
            catch (Exception)
            {
                throw;
            }
            // VEU is taken once from this instance's record, not once per meter.
            return (Units) - this.objclsGetEC.VEU;
        }

        /// <summary>
        /// Produces the period-wise EC for one record. It derives units (through
        /// CalculateTwoMeterECUnits for two-meter accounts), loads the tariff periods between the
        /// two reading dates, and prices each period in turn. After the loop it scales the EC by
        /// connection count and rounds it to two decimals. EC and the slab lists are cleared when
        /// the derived units were negative.
        /// </summary>
        public GetEC CalculateEC(GetEC objGetEC)
        {
            double BPL_Units = Convert.ToDouble(ConfigurationManager.AppSettings["LT1UNITS"] ?? "30");
            try
            {
                string sTariffCategory = "";
                int TariffCode = 0;
                clsGetEC objclsGetEC = objGetEC.objclsGetEC;
                objclsGetEC.EC = 0;
                // Keeps the units as they arrived. The net-generation branches lower this copy
                // too, and it becomes the fallback when the adjusted units go negative.
                double Units = objclsGetEC.Units;
                double No_of_Months = NoofMonths(1, objclsGetEC.sReadingDate, objclsGetEC.Daydiff);
                double mcunits = 0;
                double pieceUnits = 0;
                double extraUnits = 0;
                double BM = objclsGetEC.BM;
                double dExtraUnitsTemp = 0; //for HT Consumers Only
                int m = 0;
                double TempECBPL = 0;
                string MeterStatus = objclsGetEC.sCurMnthMeterStatus;
                double GjUnitsElgibility = 0.0;
                // The incoming units are the GJ cap for the single-meter path.
                GjUnitsElgibility = objclsGetEC.Units;
                if (objclsGetEC.TwoMeterFlag == 1)
                {
                    // The two-meter total already has VEU subtracted, and none of the single-meter
                    // steps below run for it.
                    double Units1 = CalculateTwoMeterECUnits(objGetEC);
                    objclsGetEC.Units = Units1;
                }
                else
                {
                    // Same status rules as in CalculateTwoMeterECUnits, applied to the record's
                    // own AverageUnits and Units.
                    if ((MeterStatus.Equals("2") || MeterStatus.Equals("7") || MeterStatus.Equals("35") || MeterStatus.Equals("37")) && objclsGetEC.TariffCode != 114)
                    {
                        //OK Metering
                        if (objclsGetEC.ClientCode == 200)
                            objclsGetEC.Units = (objclsGetEC.AverageUnits * BM) + objclsGetEC.MCUnits;
                        else
                            objclsGetEC.Units = Math.Round((objclsGetEC.AverageUnits * BM) + objclsGetEC.MCUnits);
                    }
                    else if ((MeterStatus.Equals("1") || MeterStatus.Equals("15") || MeterStatus.Equals("34") || MeterStatus.Equals("28"))
                        && objclsGetEC.TariffCode != 114)
                    {
                        //For deemed consumtion
                        if (objclsGetEC.ClientCode == 200)
                            objclsGetEC.Units = 0;
                        else
                        {
                            if (objclsGetEC.ClientCode == 200)
                                objclsGetEC.Units = objclsGetEC.AverageUnits * BM;
                            else
                                objclsGetEC.Units = Math.Round(objclsGetEC.AverageUnits * BM);
                        }
                        objclsGetEC.MCUnits = 0;
                    }
                    else
                    {
                        //Regular Consumption
                        if (objclsGetEC.TariffCode == 114 || objclsGetEC.TariffCode == 332 || objclsGetEC.TariffCode == 642)
                            objclsGetEC.Units = objclsGetEC.Units + objclsGetEC.MCUnits;
                        else
                            objclsGetEC.Units = objclsGetEC.Units + objclsGetEC.MCUnits;
                    }
                    //for 642 client 200 no need to consider TOD slab for mulpilaction of BM
                    #region GJ elgibility
                    if (objclsGetEC.ClientCode == 200 && objclsGetEC.TariffCode == 642 || objclsGetEC.TariffCode == 332)
                        objclsGetEC.Units = objclsGetEC.Units * objclsGetEC.BM;

                    #region GJ_is_eligibile
                    // As in the two-meter path, the condition above groups as (client 200 and
                    // tariff 642) or tariff 332, and GJ-eligible units are capped at the incoming
                    // units, so 250 after BM against an incoming 200 becomes 200.
                    if (objclsGetEC.GJ_is_eligible == 1)
                    {
                        if ((objclsGetEC.Units >= GjUnitsElgibility))
                        {
                            objclsGetEC.Units = GjUnitsElgibility;
                        }
                        else
                        {
                            objclsGetEC.Units = objclsGetEC.Units;
                        }
                    }
                    #endregion
                    #endregion
                    // Same gate as the two-meter path: positive units, any units on client 200, or
                    // zero units on tariff 110 for client 100.
                    if (objclsGetEC.Units > 0 || (objclsGetEC.Units <= 0 && objclsGetEC.ClientCode == 200)
                        || (objclsGetEC.Units == 0 && objclsGetEC.TariffCode == 110 && objclsGetEC.ClientCode == 100))
                    {

                        #region TOD Open Access Charges
                        if (objclsGetEC.dOpenAccessConsumed > 0 && objclsGetEC.ClientCode == 100)
                        {
                            objclsGetEC.Units = objclsGetEC.dTODMorningBillConsp + objclsGetEC.dTODNormalBillConsp + objclsGetEC.dTODOnBillConsp + objclsGetEC.dTODOffBillConsp;
                            objclsGetEC.OpenAccessUnits = objclsGetEC.Units;
                        }
                        #region consider previous reading date openaccess consumtion
                        else if (objclsGetEC.dOpenAccessConsumed > 0 && objclsGetEC.ClientCode == 200)
                        {
                            objclsGetEC.Units = objclsGetEC.Units - objclsGetEC.dOpenAccessConsumed;
                        }
                        #endregion
                        #endregion

                        #region Wheeling Charges
                        // Wheeled energy above the units zeroes them; otherwise WheeledUnits
                        // records the units left after wheeling.
                        if (objclsGetEC.dTotalWheeledEnergy > 0)
                        {
                            if (objclsGetEC.dTotalWheeledEnergy > Convert.ToDecimal(objclsGetEC.Units))
                            {
                                objclsGetEC.Units = 0;
                            }
                            else
                            {
                                objclsGetEC.Units = objclsGetEC.Units - Convert.ToDouble(objclsGetEC.dTotalWheeledEnergy);
                                objclsGetEC.WheeledUnits = objclsGetEC.Units;
                            }
                        }
                        #endregion
                        #region Assessed Units
                        if (objclsGetEC.AssessedUnits > 0)
                        {
                            objclsGetEC.Units = objclsGetEC.Units + Convert.ToDouble(objclsGetEC.AssessedUnits);
                        }
                        #endregion
                        #region Secondary Net Consumption
                        // Adds the secondary consumption plus 3% of it, so 100 secondary on 400
                        // gives 503.
                        if (objclsGetEC.dNetConsumptionSecondary > 0)
                        {
                            objclsGetEC.Units = (objclsGetEC.dNetConsumptionSecondary * 0.03) + objclsGetEC.Units;
                            objclsGetEC.Units = objclsGetEC.dNetConsumptionSecondary + objclsGetEC.Units;
                        }
                        #endregion
                        #region sub meter consumption
                        // A negative sub-meter figure raises the units because the test is != 0.
                        if (objclsGetEC.dSubMeterConsumption != 0)
                        {
                            objclsGetEC.Units = objclsGetEC.Units - Convert.ToDouble(objclsGetEC.dSubMeterConsumption);
                        }
                        #endregion
                        #region Iss Reduction
                        if (objclsGetEC.dNetGeneration > 0 && objclsGetEC.ClientCode == 100)
                        {
                            if (objclsGetEC.dNetConsumption > objclsGetEC.dNetGeneration)
                            {
                                objclsGetEC.Units = objclsGetEC.Units - Convert.ToDouble(objclsGetEC.dNetGeneration);
                            }
                            else
                            {
                                objclsGetEC.Units = 0;
                            }
                        }
                        else if ((objclsGetEC.dNetGeneration > 0 && objclsGetEC.ClientCode == 200 && objclsGetEC.TariffCategory == "LT"))
                        {
                            if (objclsGetEC.dNetConsumption > objclsGetEC.dNetGeneration)
                            {
                                objclsGetEC.Units = objclsGetEC.Units - Convert.ToDouble(objclsGetEC.dNetGeneration);
                            }
                            else
                            {
                                objclsGetEC.Units = 0;
                            }
                            // The saved incoming units are reduced by the same generation, so the
                            // negative-units fallback further down also reflects it.
                            if (objclsGetEC.dNetConsumption > objclsGetEC.dNetGeneration)    
                            {
                                Units = Units - Convert.ToDouble(objclsGetEC.dNetGeneration);
                            }
                        }
                        else if ((objclsGetEC.dNetGenerationKVAH > 0 && objclsGetEC.ClientCode == 200 && objclsGetEC.TariffCategory == "HT"))
                        {
                            if (objclsGetEC.dNetConsumption > objclsGetEC.dNetGenerationKVAH)
                            {
                                objclsGetEC.Units = objclsGetEC.Units - Convert.ToDouble(objclsGetEC.dNetGenerationKVAH);
                            }
                            else
                            {
                                objclsGetEC.Units = 0;
                            }
                            if (objclsGetEC.dNetConsumption > objclsGetEC.dNetGenerationKVAH)           
                            {
                                Units = Units - Convert.ToDouble(objclsGetEC.dNetGenerationKVAH);
                            }
                        }

                        // Generation and sub-meter steps can push units below zero, so they are
                        // floored here.
                        if (objclsGetEC.Units < 0)
                        {
                            objclsGetEC.Units = 0;
                        }
                        #endregion
                        #region Multiple connections
                        // Units and GJ_Units on the record are divided in place by the connection
                        // count.
                        if (objclsGetEC.NoofConn > 1)
                        {
                            objclsGetEC.Units = objclsGetEC.Units / objclsGetEC.NoofConn;
                            objclsGetEC.GJ_Units = objclsGetEC.GJ_Units / objclsGetEC.NoofConn;
                        }
                        #endregion


                        double dExtraUnits = 0.0;

                        // Uplift of 3% for HT, connected, client 200 records whose status is not
                        // 35, 15, 7 or 2: all units when LTHT_Flag is 0, otherwise only the units
                        // above MCUnits.
                        if (objclsGetEC.sCurMnthMeterStatus != "35" && objclsGetEC.sCurMnthMeterStatus != "15" && objclsGetEC.sCurMnthMeterStatus != "7" &&
                            objclsGetEC.sCurMnthMeterStatus != "2" &&
                            objclsGetEC.TwoMeterFlag != 1)
                        {
                            if (objclsGetEC.TariffCategory == "HT" && objclsGetEC.Mtr_Connected == 1 && objclsGetEC.ClientCode == 200 && objclsGetEC.LTHT_Flag == 0)
                            {
                                dExtraUnits = objclsGetEC.Units * 0.03;
                                objclsGetEC.Units = objclsGetEC.Units + (objclsGetEC.Units * 0.03);
                            }
                            else if (objclsGetEC.TariffCategory == "HT" && objclsGetEC.Mtr_Connected == 1 && objclsGetEC.ClientCode == 200)
                                objclsGetEC.Units = objclsGetEC.Units + ((objclsGetEC.Units - objclsGetEC.MCUnits) * 0.03);
                        }

                        #region TwoMeterClient Incentive
                        if (objclsGetEC.TwoMeterFlag == 1)
                        {
                            if (objclsGetEC.TariffCategory == "HT" && objclsGetEC.Mtr_Connected == 1 && objclsGetEC.ClientCode == 200 && objclsGetEC.LTHT_Flag == 0)
                            {
                                dExtraUnits = objclsGetEC.Units * 0.03;
                                objclsGetEC.Units = objclsGetEC.Units + (objclsGetEC.Units * 0.03);
                            }
                            else if (objclsGetEC.TariffCategory == "HT" && objclsGetEC.Mtr_Connected == 1 && objclsGetEC.ClientCode == 200)
                                objclsGetEC.Units = objclsGetEC.Units + ((objclsGetEC.Units - objclsGetEC.MCUnits) * 0.03);
                        }
                        #endregion
                        #region VEU
                        // VEU is subtracted after the uplift, so a large VEU can make the units
                        // negative, which the block after this branch handles.
                        objclsGetEC.Units = objclsGetEC.Units - objclsGetEC.VEU;
                        #endregion
                        //tea
                        if (objclsGetEC.TariffCode == 332)
                        {
                            // Tariff 332 is reset to average units times BM after the VEU step, so
                            // VEU and the earlier adjustments do not reach it.
                            objclsGetEC.Units = objclsGetEC.AverageUnits * BM;
                        }
                    }
                }
                #region  to bypass negetive units
                // When units are negative, pricing still runs on the incoming units minus VEU, but
                // flag false makes the end of the method zero EC and units and empty both slab
                // lists. Example: 50 adjusted to -30 prices on the incoming figure and still bills
                // 0.
                bool flag = true;
                if (objclsGetEC.Units < 0)
                {
                    flag = false;
                    objclsGetEC.Units = Units - objclsGetEC.VEU;
                }
                #endregion
                double BMTemp = 0;
                double BMTemp1 = 0;
                double mcunitsHT = 0;
                // Each returned row is one tariff period between the previous and current reading
                // date, with tariff, bm, mcunits, category and eff_to columns, processed in the
                // order returned.
                DataTable dtChangeTariff = GetTariffChangeSlab(objclsGetEC.AccountId, objclsGetEC.sReadingDate, objclsGetEC.PreveiousReadingDate);

                // First pass over the tariff periods. It sums bm across every period not on tariff
                // 114, keeps the bm of the last 114 period, and sums every row's mcunits into
                // TempMCConsump.
                for (int i = 0; i < dtChangeTariff.Rows.Count; i++)
                {
                    if (Convert.ToInt32(dtChangeTariff.Rows[i]["tariff"] is DBNull ? 0 : Convert.ToInt32(dtChangeTariff.Rows[i]["tariff"])) != 114)
                    {
                        BMTemp += Convert.ToDouble(dtChangeTariff.Rows[i]["bm"]);
                        mcunitsHT = mcunitsHT + Convert.ToDouble(dtChangeTariff.Rows[i]["mcunits"]);
                        objclsGetEC.TempMCConsump = mcunitsHT;
                    }
                    else
                    {
                        BMTemp1 = Convert.ToDouble(dtChangeTariff.Rows[i]["bm"]);
                        // The record's BM is overwritten here and again for each period in the
                        // second pass.
                        objclsGetEC.BM = BMTemp1;
                        mcunitsHT = mcunitsHT + Convert.ToDouble(dtChangeTariff.Rows[i]["mcunits"]);
                        objclsGetEC.TempMCConsump = mcunitsHT;
                    }

                }
                double GettotUnits = 0;
                // Snapshot of the total billed units, taken before the second pass overwrites
                // Units with each period's share.
                GettotUnits = objclsGetEC.Units;


                // Second pass: prices each tariff period separately and adds its EC to
                // FinalTariffEC.
                for (int i = 0; i < dtChangeTariff.Rows.Count; i++)
                {
                    objclsGetEC.TariffCode = dtChangeTariff.Rows[i]["tariff"] is DBNull ? 0 : Convert.ToInt32(dtChangeTariff.Rows[i]["tariff"]);
                    objclsGetEC.BM = Convert.ToDouble(dtChangeTariff.Rows[i]["bm"]);

                    // Tariff 231 periods start with BPL_DLT_Flag cleared, so GetECCharges offsets
                    // no slab for them unless the BPL split below sets it again.
                    if (objclsGetEC.TariffCode == 231)
                        objclsGetEC.BPL_DLT_Flag = 0;
                    BM = Convert.ToDouble(dtChangeTariff.Rows[i]["bm"]);
                    objclsGetEC.TempMCUnits = Convert.ToDouble(dtChangeTariff.Rows[i]["mcunits"]);
                    // MCUnitsFlag is never reset inside the loop, so once one period has mcunits
                    // every later period also takes the mcunits branch.
                    if (objclsGetEC.TempMCUnits > 0)
                    { objclsGetEC.MCUnitsFlag = 1; }
                    // The tariff date for slab lookup comes from the period's eff_to; when no row
                    // is returned, the previous period's TariffDate stays in place.
                    DataTable dt2 = GetRecenttariffDateByDate(Convert.ToString(dtChangeTariff.Rows[i]["eff_to"]));
                    if (dt2.Rows.Count > 0)
                        objclsGetEC.TariffDate = dt2.Rows[0]["tariff_date"].ToString();
                    //for bulk supply consumer
                    if (objclsGetEC.MCUnitsFlag == 1)
                    {
                        // With mcunits present, the period's units are its mcunits divided by its
                        // BM: 600 mcunits with bm 2 gives 300.
                        objclsGetEC.Units = objclsGetEC.TempMCUnits;
                        objclsGetEC.Units = objclsGetEC.Units / BM;
                    }
                    else if (objclsGetEC.TariffCategory == "HT" && objclsGetEC.TempMCConsump > 0 && objclsGetEC.Mtr_Connected == 1)//HT Multiple slab changes
                    {
                        // Units net of all periods' mcunits, divided by this period's BM: 1200
                        // total with 200 mcunits and bm 2 gives 500. The next branch computes the
                        // same figure for non-HT or unconnected records.
                        objclsGetEC.Units = GettotUnits - objclsGetEC.TempMCConsump;
                        objclsGetEC.Units = objclsGetEC.Units / BM;

                    }
                    else if (objclsGetEC.TempMCConsump > 0)
                    {
                        objclsGetEC.Units = GettotUnits - objclsGetEC.TempMCConsump;
                        objclsGetEC.Units = objclsGetEC.Units / BM;
                    }
                    else
                    {
                        //for bulk supply consumer
                        if (Convert.ToInt32(dtChangeTariff.Rows[i]["tariff"] is DBNull ? 0 : Convert.ToInt32(dtChangeTariff.Rows[i]["tariff"])) != 114)
                            objclsGetEC.Units = GettotUnits / BMTemp;
                        else
                            objclsGetEC.Units = GettotUnits / BMTemp1;
                    }
                    // MainUnits keeps the period units before the category scaling and BPL split
                    // change Units; it is restored once the period has been priced.
                    objclsGetEC.MainUnits = objclsGetEC.Units;
                    if (objclsGetEC.MCUnitsFlag != 1)
                    {
                        // sTariffCategory and TariffCode hold the previous period's values, so the
                        // 0.9 scaling applies when the category changes from HT (or tariff 941) to
                        // LT. For example, 300 becomes 270.
                        if ((sTariffCategory == "HT" || TariffCode == 941) && Convert.ToString(dtChangeTariff.Rows[i]["category"]) == "LT")
                        {
                            objclsGetEC.Units = objclsGetEC.Units * 0.9;
                        }
                        else if (sTariffCategory == "LT" && (Convert.ToString(dtChangeTariff.Rows[i]["category"]) == "HT" || TariffCode == 941))
                        {
                            objclsGetEC.Units = objclsGetEC.Units / 0.9;
                        }
                    }
                    // Stores this period's tariff and category for the next iteration's
                    // comparison. Both start as "" and 0, so the first period is never scaled.
                    objclsGetEC.TariffCode = dtChangeTariff.Rows[i]["tariff"] is DBNull ? 0 : Convert.ToInt32(dtChangeTariff.Rows[i]["tariff"]);
                    sTariffCategory = dtChangeTariff.Rows[i]["category"] is DBNull ? "" : Convert.ToString(dtChangeTariff.Rows[i]["category"]);
                    TariffCode = dtChangeTariff.Rows[i]["tariff"] is DBNull ? 0 : Convert.ToInt32(dtChangeTariff.Rows[i]["tariff"]);

                    // Makes sure the GetEC passed to GetECCharges carries the working record.
                    objGetEC.objclsGetEC = objclsGetEC;
                    /**********************BPL discount calculation************************/
                    if ((objclsGetEC.Units > BPL_Units) && (objclsGetEC.TariffCode == 113 && objclsGetEC.ClientCode == 200))
                    {
                        objclsGetEC.RemainingUnits = objclsGetEC.Units - BPL_Units;
                        objclsGetEC.BPL_DLT_Flag = 0;
                        objclsGetEC.BPL_DLT_Conversion = 1;
                        objclsGetEC.Units = BPL_Units;
                        // This call's slab lines stay in lstECSlabDetails and are scaled by BM
                        // together with the 231 lines at the UpdateECSlab call below.
                        objGetEC = GetECCharges(objGetEC, objclsGetEC.Units, objclsGetEC.GJ_Units);
                        objclsGetEC.Units = objclsGetEC.RemainingUnits;

                        objclsGetEC.TariffCode = 231;
                        objclsGetEC.BPLmetered_flag = 1;

                        TempECBPL = objGetEC.objclsGetEC.TempEC;
                        objclsGetEC.BPL_DLT_Flag = 1;
                        // LoopCount 1 shifts which slab row GetECCharges picks for EECFinalRate.
                        objGetEC.objclsGetEC.LoopCount = 1;
                        objclsGetEC.BPL_DLT_Conversion = 0;
                    }

                    /***********BPL Discount calculation**********/
                    objGetEC = GetECCharges(objGetEC, objclsGetEC.Units, objclsGetEC.GJ_Units);



                    // Scales this period's slab lines by its BM and adds them to FinalEC.
                    objGetEC = UpdateECSlab(BM, 1, objGetEC);
                    #region BPL
                    // FinalEC is moved into the running FinalTariffEC and reset, so the next
                    // period's UpdateECSlab starts from zero.
                    objGetEC.objclsGetEC.FinalTariffEC += objGetEC.objclsGetEC.FinalEC;
                    objGetEC.objclsGetEC.FinalEC = 0;
                    #endregion
                    objclsGetEC = objGetEC.objclsGetEC;
                    // EC always holds the total across the periods priced so far, and Units goes
                    // back to the period's unscaled units.
                    objclsGetEC.EC = objGetEC.objclsGetEC.FinalTariffEC;// pasing ec on tariff wise
                    objclsGetEC.Units = objclsGetEC.MainUnits; // // pasing Units on tariff wise
                }

                #region Multiple connections
                // The per-connection EC is multiplied back by NoofConn. The "0##.##" format keeps
                // at most two decimals and pads the integer part to three digits, and parsing
                // drops the padding. Example: EC 12.5 with 3 connections gives 37.5 and the text
                // "Total EC = 12.5 x 3".
                if (objclsGetEC.NoofConn > 1)
                {
                    double EC = Convert.ToDouble(objclsGetEC.EC.ToString("0##.##")) * objclsGetEC.NoofConn;
                    objclsGetEC.BulksupplyDetails = "Total EC = " + Convert.ToDouble(objclsGetEC.EC.ToString("0##.##")) + " x " + objclsGetEC.NoofConn;
                    objclsGetEC.EC = EC;
                }
                #endregion
                // Rounds to two decimals with halves away from zero, so 10.125 becomes 10.13
                // unless binary representation puts it just below the half.
                objclsGetEC.EC = Math.Round(objclsGetEC.EC * 100, 0, MidpointRounding.AwayFromZero) / 100;
                objclsGetEC.EC = Convert.ToDouble(objclsGetEC.EC.ToString("0##.##"));
                // Negative-units case: pricing ran only to fill the fields, and the bill is zeroed
                // with both slab lists replaced by empty ones.
                if (!flag)
                {
                    objGetEC.lstECSlabDetails = new List<clsGetEC>();
                    objGetEC.lstECSlabDetailsTemp = new List<clsGetEC>();
                    objclsGetEC.EC = 0;
                    objGetEC.objclsGetEC.BulksupplyDetails = "";
                    objclsGetEC.Units = 0;
                }
            }
            catch (Exception)
            {
                throw;
            }
            // The returned object's record is replaced with this instance's objclsGetEC field;
            // when the caller passed this same instance, that is the record computed above.
            objGetEC.objclsGetEC = this.objclsGetEC;
            return objGetEC;
        }

        /// <summary>
        /// Prices sUnits (or GJ_units for GJ-eligible records) against the slab rows for the
        /// record's tariff and date. It appends one line per charged slab to lstECSlabDetails,
        /// stores the total in TempEC and sets EECFinalRate if it is still zero. The record's
        /// TariffCode may change here and stays changed.
        /// </summary>
        public GetEC GetECCharges(GetEC objGetECTemp, double sUnits, double GJ_units)
        {
            double BPL_Units = Convert.ToDouble(ConfigurationManager.AppSettings["LT1UNITS"] ?? "30");
            try
            {

                clsGetEC objclsGetEC = objGetECTemp.objclsGetEC;
                // BPL_Units is cleared on each call and set to the configured allowance only when
                // BPL_DLT_Flag is 1; that value shrinks the first graded slab.
                objclsGetEC.BPL_Units = 0;
                #region BPL Discount
                if (objclsGetEC.BPL_DLT_Flag == 1)
                {
                    objclsGetEC.BPL_Units = BPL_Units;
                }
                #endregion
                #region  Tea only
                // For tariff 114 client 200 with no positive units on the record, one unit is
                // priced. The test reads the record's Units, not sUnits.
                if (objclsGetEC.Units <= 0 && objclsGetEC.ClientCode == 200 && objclsGetEC.TariffCode == 114)
                {
                    sUnits = 1;
                }
                #endregion
                // Tariff switches are decided on the record's Units: above 40 on 110 for client
                // 100 moves to 212, and above the BPL allowance on 113 for client 200 moves to
                // 231.
                if (objclsGetEC.Units > 40 && objclsGetEC.TariffCode == 110 && objclsGetEC.ClientCode == 100)
                {
                    objclsGetEC.TariffCode = 212;
                }
                else if (objclsGetEC.Units > BPL_Units && objclsGetEC.TariffCode == 113 && objclsGetEC.ClientCode == 200)
                {
                    objclsGetEC.TariffCode = 231;
                }
                // Client 200 keeps full precision; other clients price units rounded to three
                // decimals.
                if (objclsGetEC.ClientCode == 200)
                {
                    sUnits = sUnits;
                    GJ_units = GJ_units;
                }
                else
                {
                    sUnits = Math.Round(sUnits, 3);
                    GJ_units = Math.Round(GJ_units, 3);
                }

                double dUnits = 0.0;
                double dOtherUnits = 0.0;
                // For GJ-eligible records (read from this instance), slab selection uses the GJ
                // units while the LT flat-rate amount uses sUnits.
                if (this.objclsGetEC.GJ_is_eligible == 1)
                {
                    dUnits = GJ_units;
                    dOtherUnits = sUnits;
                }
                else
                {
                    dUnits = sUnits;
                }
                // Units are sent to the procedure as text formatted in the current culture.
                DataTable dt = GetECChargesBL(objclsGetEC.TariffCode, objclsGetEC.TariffDate, dUnits);
                //retrieving tariffs
                double Total_units = 0;
                double TempECBPL = 0;
                // The row count is later compared with a row's sequence to detect the last slab
                // for the BPL widening.
                int flag = dt.Rows.Count;
                int k = 0;
                foreach (DataRow item in dt.Rows)
                {
                    int ECType = Convert.ToInt32(item["ectype"]);
                    double fromunits = Convert.ToDouble(item["fromunits"]);
                    double toUnits = Convert.ToDouble(item["tounits"]);
                    double rate = Convert.ToDouble(item["rate"]);
                    int sequence = Convert.ToInt32(item["sequence"]);
                    double minimum = item["minimumamnt"] is DBNull ? 0 : Convert.ToDouble(item["minimumamnt"]);
                    int UnitofMeasure = Convert.ToInt32(item["um_type"]);
                    int Loadtype = Convert.ToInt32(item["loadtype"]);
                    // Unit label for the slab line: load type 1 is KWH, 2 is HP and anything else
                    // KVA. Client 200 uses KVAh, and "Connection" on tariff 114.
                    string Typeofmeasure = Loadtype == 1 ? "KWH" : (Loadtype == 2 ? "HP" : "KVA");
                    int TariffInnerCode = Convert.ToInt32(item["code"]);
                    k++;

                    //ECUnit changes
                    if (objclsGetEC.ClientCode == 200)
                    {
                        Typeofmeasure = Loadtype == 1 ? "KWH" : (Loadtype == 2 ? "HP" : "KVAh");
                        if (objclsGetEC.TariffCode == 114)
                        {
                            Typeofmeasure = "Connection";
                        }
                    }
                    //declaration of minimum ec
                    if (ECType == 2)
                    {
                        // When units times rate falls below the row minimum, the minimum replaces
                        // the running total and ends the pricing.
                        if (minimum != 0 && (dUnits * rate) < minimum)
                        {
                            TempECBPL = Convert.ToDouble(minimum);
                            objclsGetEC.ECDetails = "                 Minimum Amount : " + minimum + "\n";
                            objGetECTemp.lstECSlabDetails.Add(new clsGetEC
                            {
                                ECRateSlab = rate,
                                ECUnitsSlab = dUnits,
                                ECSlabAmount = minimum,
                                Sequence = sequence,
                                ECUnitofMeasure = Typeofmeasure
                            });
                            break;
                        }
                        else
                        {
                            // Rounding both sides to five decimals stops float noise from skipping
                            // the matching row. Example: rows up to 100 at 3 and up to 500 at 4
                            // price 250 units as 250 x 4 = 1000.
                            if (Math.Round(dUnits, 5) <= Math.Round(toUnits, 5))
                            {
                                if (objclsGetEC.TariffCategory == "HT")
                                {
                                    // HT charges the slab's upper bound, not the actual units: 250
                                    // units in a slab up to 500 at rate 4 gives 2000.
                                    TempECBPL = TempECBPL + (toUnits * rate);
                                    objGetECTemp.lstECSlabDetails.Add(new clsGetEC
                                    {
                                        ECRateSlab = rate,
                                        ECUnitsSlab = toUnits,
                                        ECSlabAmount = (toUnits * rate),
                                        Sequence = sequence,
                                        ECUnitofMeasure = Typeofmeasure
                                    });
                                }
                                else
                                {
                                    if (this.objclsGetEC.GJ_is_eligible == 1)
                                    {
                                        TempECBPL = TempECBPL + (dOtherUnits * rate);
                                        objGetECTemp.lstECSlabDetails.Add(new clsGetEC
                                        {
                                            ECRateSlab = rate,
                                            ECUnitsSlab = dOtherUnits,
                                            ECSlabAmount = (dOtherUnits * rate),
                                            Sequence = sequence,
                                            ECUnitofMeasure = Typeofmeasure
                                        });
                                    }
                                    else
                                    {
                                        TempECBPL = TempECBPL + (dUnits * rate);
                                        objGetECTemp.lstECSlabDetails.Add(new clsGetEC
                                        {
                                            ECRateSlab = rate,
                                            ECUnitsSlab = dUnits,
                                            ECSlabAmount = (dUnits * rate),
                                            Sequence = sequence,
                                            ECUnitofMeasure = Typeofmeasure
                                        });
                                        
                                    }
                                }
                                break;
                            }
                        }

                    }
                    else
                    {
                        // Graded rows: when units times rate is below a non-zero minimum, a single
                        // line with the minimum amount is added and pricing stops.
                        if (minimum != 0 && (dUnits * rate) < minimum)
                        {
                            objclsGetEC.TempEC = Convert.ToDouble(minimum);
                            objclsGetEC.ECDetails = "                 Minimum Amount : " + minimum + "\n";
                            objGetECTemp.lstECSlabDetails.Add(new clsGetEC
                            {
                                ECRateSlab = rate,
                                ECUnitsSlab = dUnits,
                                ECSlabAmount = minimum,
                                Sequence = sequence,
                                ECUnitofMeasure = Typeofmeasure
                            });
                            break;
                        }
                        else
                        {
                            // Units ran out on an earlier slab. The total is stored and
                            // EECFinalRate, if still zero, takes this row's rate, the first slab
                            // that received no units. Example: 150 units over 0-100 and 101-200
                            // slabs ends on the 201+ row.
                            if (dUnits == 0 && objclsGetEC.BPL_DLT_Conversion == 0)
                            {
                                objclsGetEC.TempEC = TempECBPL;
                                objGetECTemp.objclsGetECTemp = objclsGetEC;
                                #region slab cross over rate
                                if (objclsGetEC.EECFinalRate == 0)
                                {
                                    objclsGetEC.EECFinalRate = Convert.ToDouble(dt.Rows[k - 1]["rate"]);
                                }
                                #endregion
                                return objGetECTemp;
                            }
                            // Slab width: a slab from 0 is toUnits wide, a later slab's bounds are
                            // inclusive (101 to 200 is 100 wide), and a slab whose toUnits equals
                            // sUnits counts its full toUnits.
                            if (toUnits != sUnits)
                            {
                                if (fromunits == 0)
                                {
                                    Total_units = toUnits - fromunits;
                                }
                                else
                                {
                                    Total_units = toUnits - fromunits + 1;
                                }
                            }
                            else
                            {
                                Total_units = toUnits;
                            }
                            //Existing slab
                            if ((dUnits > (Total_units) - objclsGetEC.BPL_Units && (Total_units) - objclsGetEC.BPL_Units > 0))
                            {
                                #region BPL conversion
                                // On the last slab of a metered BPL 231 pricing, the width grows
                                // by the allowance minus one, so a 100-wide slab becomes 129 with
                                // an allowance of 30.
                                if (flag == sequence && objclsGetEC.TariffCode == 231 && objclsGetEC.BPLmetered_flag == 1)
                                {
                                    objclsGetEC.BPL_Units = BPL_Units;
                                    Total_units = Total_units + (objclsGetEC.BPL_Units) - 1;
                                    objclsGetEC.BPL_Units = 0;
                                }

                                #endregion
                                // The BPL offset trims the first slab: with an allowance of 30 and
                                // width 100, 90 units charge 70 here and carry 20. BPL_Units is
                                // cleared afterwards so later slabs are not trimmed.
                                dUnits = dUnits - Total_units + objclsGetEC.BPL_Units;
                                TempECBPL = TempECBPL + ((Total_units - objclsGetEC.BPL_Units) * rate);
                                if (TariffInnerCode == 114 && UnitofMeasure == 1)
                                {
                                    // For inner code 114 with um_type 1 the charge is replaced,
                                    // not added to, by rate times connections times BM.
                                    TempECBPL = rate * objclsGetEC.NoofConn * objclsGetEC.BM;
                                    objGetECTemp.lstECSlabDetails.Add(new clsGetEC
                                    {
                                        ECRateSlab = rate,
                                        ECUnitsSlab = objclsGetEC.NoofConn,
                                        ECSlabAmount = TempECBPL,
                                        Sequence = sequence,
                                        ECUnitofMeasure = Typeofmeasure
                                    });
                                }
                                else
                                {
                                    objGetECTemp.lstECSlabDetails.Add(new clsGetEC
                                    {
                                        ECRateSlab = rate,
                                        ECUnitsSlab = Total_units - objclsGetEC.BPL_Units,
                                        ECSlabAmount = (Total_units - objclsGetEC.BPL_Units) * rate,
                                        Sequence = sequence,
                                        ECUnitofMeasure = Typeofmeasure
                                    });
                                }

                                objclsGetEC.BPL_Units = 0;

                            }
                            else
                            {
                                if (UnitofMeasure == 1)   // kw
                                {
                                    // um_type 1 rows charge rate times connections times BM in
                                    // place of any running total, whatever the units.
                                    TempECBPL = rate * objclsGetEC.NoofConn * objclsGetEC.BM;
                                    objGetECTemp.lstECSlabDetails.Add(new clsGetEC
                                    {
                                        ECRateSlab = rate,
                                        ECUnitsSlab = objclsGetEC.NoofConn,
                                        ECSlabAmount = TempECBPL,
                                        Sequence = sequence,
                                        ECUnitofMeasure = Typeofmeasure
                                    });
                                }
                                else
                                {
                                    TempECBPL = TempECBPL + (dUnits * rate);
                                    objGetECTemp.lstECSlabDetails.Add(new clsGetEC
                                    {
                                        ECRateSlab = rate,
                                        ECUnitsSlab = dUnits,
                                        ECSlabAmount = (dUnits) * rate,
                                        Sequence = sequence,
                                        ECUnitofMeasure = Typeofmeasure
                                    });
                                }
                                dUnits = 0;
                            }

                        }
                    }
                }

                #region two Tariffs having BPL in same quarter
                // Sets EECFinalRate once, from a row chosen by how many rows were processed and by
                // LoopCount. Example: 3 rows all processed with LoopCount 0 takes the last row's
                // rate, and k 2 with LoopCount 1 takes the first row's rate.
                if (dt.Rows.Count + objclsGetEC.LoopCount > 0 && objclsGetEC.BPL_DLT_Conversion == 0)
                {
                    if (k == 1)
                    {
                        if (objclsGetEC.EECFinalRate == 0)
                        {
                            objclsGetEC.EECFinalRate = Convert.ToDouble(dt.Rows[0]["rate"]);
                        }
                    }
                    else
                    {
                        if (k + objclsGetEC.LoopCount == dt.Rows.Count)
                        {
                            if (objclsGetEC.EECFinalRate == 0)
                            {
                                objclsGetEC.EECFinalRate = Convert.ToDouble(dt.Rows[k - 1 - objclsGetEC.LoopCount]["rate"]);
                            }
                        }
                        else
                        {
                            if (objclsGetEC.EECFinalRate == 0)
                            {
                                objclsGetEC.EECFinalRate = Convert.ToDouble(dt.Rows[k - objclsGetEC.LoopCount]["rate"]);
                            }
                        }
                    }
                }
                #endregion
                // TempEC receives the running total from the graded or flat-rate slabs.
                objclsGetEC.TempEC = TempECBPL;
                objGetECTemp.objclsGetECTemp = objclsGetEC;
                return objGetECTemp;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the months between the latest tariff date for Rank and the reading date, as a
        /// positive number.
        /// </summary>
        public static double NoofMonths(int Rank, string sReadingDate, int Daydiff)
        {
            DataTable dt = GetRecenttariffDate(Rank);
            string tariffdate = string.Empty;
            if (dt.Rows.Count > 0)
            {
                // Without a tariff date the day before the reading date is used; ParseExact then
                // needs the reading date in yyyy-MM-dd form and throws otherwise.
                tariffdate = dt.Rows[0]["tariff_date"].ToString();
            }
            else
            {
                //default previous day
                DateTime d = DateTime.ParseExact(sReadingDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                d = d.AddDays(-1);
                tariffdate = d.ToString("yyyy-MM-dd");
            }
            double difference = 0;
            try
            {
                double dNoofDays = getNoofDays(tariffdate, sReadingDate);
                #region difference in months
                // Daydiff 1 converts days to whole months at 30.4375 days each, rounding to the
                // nearest whole month (ties to even): 76 days gives 2. Otherwise the day count
                // plus one is divided by 30, so 59 days gives 2.
                if (Daydiff == 1)
                {
                    DateTime d = Convert.ToDateTime(tariffdate);
                    difference = Convert.ToInt32((d.Subtract(Convert.ToDateTime(sReadingDate)).Days) / 30.4375);
                }
                else
                    difference = (Convert.ToDouble((dNoofDays + 1) / 30));
                #endregion
            }
            catch (Exception)
            {
                throw;
            }
            // The sign is dropped because the first formula subtracts the reading date from the
            // tariff date.
            return Math.Abs(difference);
        }

        public static DataTable GetRecenttariffDate(int Rank)
        {
            try
            {
                // A new connection is built from an app setting and the pgSqlSlave name on each
                // call, and get_tariffdate is run with Rank as tariff_year.
                PGSqlConnection pgSql = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                NpgsqlCommand PgSqlCmd = new NpgsqlCommand("get_tariffdate");
                PgSqlCmd.Parameters.AddWithValue("tariff_year", Rank);
                DataTable dt = pgSql.FetchDataTable(PgSqlCmd);
                return dt;
            }
            catch (Exception)
            {
                throw;
            }
        }
        public static DataTable GetRecenttariffDateByDate(String CurrentReadingDate)
        {
            try
            {
                PGSqlConnection pgSql = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                NpgsqlCommand PgSqlCmd = new NpgsqlCommand("get_tariff_currentdate");
                // The date text is parsed with the current culture and sent to
                // get_tariff_currentdate as yyyy-MM-dd.
                PgSqlCmd.Parameters.AddWithValue("currentdate", Convert.ToDateTime(CurrentReadingDate).ToString("yyyy-MM-dd"));
                DataTable dt = pgSql.FetchDataTable(PgSqlCmd);
                return dt;
            }
            catch (Exception)
            {
                throw;
            }
        }


        private static double getNoofDays(string prevreadingdate, string sReadingDate)
        {
            try
            {
                DateTime dtPrevReadingDate = Convert.ToDateTime(prevreadingdate);
                DateTime dtReadingDate = Convert.ToDateTime(sReadingDate);
                TimeSpan ts = dtReadingDate - dtPrevReadingDate;
                // Fractional days between the two dates, negative when the reading date is
                // earlier.
                return ts.TotalDays;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Moves each slab line from lstECSlabDetails into lstECSlabDetailsTemp, scaled by BM
        /// except on client 200 tariff 114, and adds each amount to FinalEC. LastECRate ends as the
        /// last line's rate. The source list is cleared afterwards.
        /// </summary>
        public static GetEC UpdateECSlab(double BM, int i, GetEC objGetEC)
        {
            try
            {
                List<clsGetEC> lstECSlabDetails = new List<clsGetEC>();
                foreach (var item in objGetEC.lstECSlabDetails)
                {
                    objGetEC.objclsGetECTemp.LastECRate = item.ECRateSlab;
                    int sequence = item.Sequence;

                    if (objGetEC.objclsGetECTemp.ClientCode == 200 && objGetEC.objclsGetECTemp.TariffCode == 114)
                    {
                        objGetEC.objclsGetEC.FinalEC += item.ECSlabAmount;

                        objGetEC.lstECSlabDetailsTemp.Add(new clsGetEC
                        {
                            ECRateSlab = item.ECRateSlab,
                            ECUnitsSlab = item.ECUnitsSlab,
                            ECSlabAmount = item.ECSlabAmount,
                            Sequence = sequence,
                            ECUnitofMeasure = item.ECUnitofMeasure
                        });
                    }
                    else
                    {
                        double dUnits = 0.0;
                        double ECDetails = 0.0;
                        double dNewRate = 0.0;

                        // Units and amount are multiplied by BM and rounded to two decimals
                        // through the "0##.##" format: 100 units at 3.5 (350) with BM 2 becomes
                        // 200 units and 700.
                        dUnits = item.ECUnitsSlab * BM;
                        ECDetails = item.ECSlabAmount * BM;


                        dUnits = Convert.ToDouble(dUnits.ToString("0##.##"));
                        ECDetails = Convert.ToDouble(ECDetails.ToString("0##.##"));
                        // Is_permanent_flag 2 doubles both the amount and the shown rate, so the
                        // 700 line becomes 1400 at rate 7.
                        if (objGetEC.objclsGetECTemp.Is_permanent_flag == 2)
                        {
                            ECDetails = (ECDetails * 2);
                            dNewRate = item.ECRateSlab * 2;
                            objGetEC.objclsGetEC.FinalEC += ECDetails;
                            objGetEC.lstECSlabDetailsTemp.Add(new clsGetEC
                            {
                                ECRateSlab = dNewRate,
                                ECUnitsSlab = dUnits,
                                ECSlabAmount = ECDetails,
                                Sequence = sequence,
                                ECUnitofMeasure = item.ECUnitofMeasure
                            });
                        }
                        else
                        {
                            objGetEC.objclsGetEC.FinalEC += ECDetails;
                            objGetEC.lstECSlabDetailsTemp.Add(new clsGetEC
                            {
                                ECRateSlab = item.ECRateSlab,
                                ECUnitsSlab = dUnits,
                                ECSlabAmount = ECDetails,
                                Sequence = sequence,
                                ECUnitofMeasure = item.ECUnitofMeasure
                            });
                        }
                    }
                }
                objGetEC.lstECSlabDetails.Clear();
                return objGetEC;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static DataTable GetECChargesBL(int tariff_code, string TariffDate, double Units)
        {
            try
            {
                PGSqlConnection pgSql = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                // billgeneration_get_ec_details returns the slab rows GetECCharges reads by column
                // name (ectype, fromunits, tounits, rate, sequence, minimumamnt, um_type,
                // loadtype, code).
                NpgsqlCommand PgSqlCmd = new NpgsqlCommand("billgeneration_get_ec_details");
                PgSqlCmd.Parameters.AddWithValue("tariffcode", tariff_code);
                PgSqlCmd.Parameters.AddWithValue("tariffdate", Convert.ToDateTime(TariffDate).ToString("yyyy-MM-dd"));
                PgSqlCmd.Parameters.AddWithValue("units", Convert.ToString(Units));
                DataTable dt = pgSql.FetchDataTable(PgSqlCmd);
                return dt;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public DataTable GetTariffChangeSlab(string AccountId, string reading_date, string prev_reading_date)
        {
            try
            {
                PGSqlConnection pgSql = new PGSqlConnection(Convert.ToString(ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");
                // sp_get_bm_months_tariffchange returns the account's tariff periods between the
                // two readings. Both dates are parsed in the current culture and sent as
                // yyyy-MM-dd.
                NpgsqlCommand PgSqlCmd = new NpgsqlCommand("sp_get_bm_months_tariffchange");
                PgSqlCmd.Parameters.AddWithValue("accid", AccountId);
                PgSqlCmd.Parameters.AddWithValue("reading_date", Convert.ToDateTime(reading_date).ToString("yyyy-MM-dd"));
                PgSqlCmd.Parameters.AddWithValue("prev_reading", Convert.ToDateTime(prev_reading_date).ToString("yyyy-MM-dd"));
                DataTable dt = pgSql.FetchDataTable(PgSqlCmd);
                return dt;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
