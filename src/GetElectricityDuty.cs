/*
 * Computes the electricity duty for one account's bill. It first derives billable units from the
 * meter reading and its adjustments, then prices those units against duty slab rows that
 * PostgreSQL stored functions return for each tariff period. CalculateElectricityDuty is the entry
 * point. It calls CalculateTwoMeterEDUnits when TwoMeterFlag is 1, and then calls GetEDCharges and
 * UpdateECSlab once for each tariff-change row. State passes between these calls through the
 * instance: objclsGetED carries inputs and results, and objclsGetEDTemp carries each row's priced
 * duty. lstEDSlabDetails holds one row's slabs until UpdateECSlab scales them into
 * lstEDSlabDetailsTemp, so GetEDCharges must run before UpdateECSlab for every row.
 */
using System;
using System.Collections.Generic; //Provides the List class definition information.
using System.Data; // Provides access to classes that represent the ADO.NET architecture. 
using Npgsql;
using ZALDENIX.PGSQL.DAL;

namespace ZALDENIX.CALCULATION
{
    /// <summary>
    /// The lists and records below keep their contents between calls on the same instance, so slab
    /// rows from one calculation remain unless the caller replaces or clears them.
    /// </summary>
    public class GetElectricityDuty //class start
    {
        /// <summary>
        /// Receives the BM-scaled slab rows from UpdateECSlab. Nothing in this class clears it, so
        /// it gathers the rows of every tariff period of a bill in call order.
        /// </summary>
        List<clsGetElectricityDuty> _lstEDSlabDetailsTemp = new List<clsGetElectricityDuty>();

        public List<clsGetElectricityDuty> lstEDSlabDetailsTemp  //public property to access the list of Electricity Duty Temporary slabs
        {
            get { return _lstEDSlabDetailsTemp; }
            set { _lstEDSlabDetailsTemp = value; }
        }


        /// <summary>
        /// Holds the unscaled slab rows that GetEDCharges adds for the tariff row being priced.
        /// UpdateECSlab copies them out and then empties the list, so each row starts with an empty
        /// list.
        /// </summary>
        List<clsGetElectricityDuty> _lstEDSlabDetails = new List<clsGetElectricityDuty>();
        public List<clsGetElectricityDuty> lstEDSlabDetails  //public property to access the list of Electricity Duty slabs
        {
            get { return _lstEDSlabDetails; }
            set { _lstEDSlabDetails = value; }
        }

        /// <summary>
        /// The shared input and result record. CalculateElectricityDuty reads it from the instance
        /// it is given, adjusts Units and TariffCode on it, and writes ElectricityDuty, FinalUnits
        /// and slab details back.
        /// </summary>
        public clsGetElectricityDuty objclsGetED;
        /// <summary>
        /// Set by GetEDCharges to the record it priced. Its TempED holds one row's duty, and
        /// TempTariffED holds the running total that CalculateElectricityDuty adds to.
        /// </summary>
        public clsGetElectricityDuty objclsGetEDTemp;

        //CalculationOfElectricityForTwoMeter:This function is used to Calculate units ,if server is having two meter
        public double CalculateTwoMeterEDUnits(GetElectricityDuty objGetED)
        {
            // Returns the sum of adjusted units over every entry in lstMeterDetails. Each meter's
            // reading goes through the same chain of adjustments as the single-meter path in
            // CalculateElectricityDuty, and the total is the sum after each meter's chain.
            double sUnits = 0;
            double averUnits = 0;
            try
            {
                clsGetElectricityDuty objclsGetED = objGetED.objclsGetED;
                objclsGetED.ElectricityDuty = 0;
                // NoofMonths queries the database and throws if no tariff date row comes back or
                // if sReadingDate cannot be parsed, so a bad reading date stops the calculation
                // here.
                double sNoOfMonths = NoofMonths(1, objclsGetED.sReadingDate, objclsGetED.Daydiff);
                double sTotAmount = 0;
                double sRemUnits = 0;
                double useLoad = 0;
                double comrate = objclsGetED.BM;
                double DemandDifference = 0;
                int AverageGutterLights;
                string sCurMnthMeterStatus = objclsGetED.sCurMnthMeterStatus;
                double treatUnits;

                // EDUnits keeps the account-level Units from before the loop, because the loop
                // replaces Units with each meter's own reading.
                objclsGetED.EDUnits = objclsGetED.Units;

                foreach (clsGetEC objclsGetEDDet in objclsGetED.lstMeterDetails)
                {
                    string sCurMnthMeterStatus1 = objclsGetEDDet.sCurMnthMeterStatus;
                    double Units1 = objclsGetEDDet.Units;
                    // The shared Units is overwritten with this meter's units, so every adjustment
                    // below works on one meter at a time. After the loop, Units holds the last
                    // meter's adjusted value.
                    objclsGetED.Units = Units1;
                    if (objclsGetED.TariffCode == 642) // 23.5 sep 2013
                    {
                        // For tariff 642, units come from lamp wattage instead of the reading.
                        // Below 1 kW, a RURAL feeder gives 360 × LoadFactor and an URBAN feeder
                        // gives 720 × LoadFactor. Any other case, including other feeder types
                        // below 1 kW, gives 720 × EDLoad × LoadFactor. For example, EDLoad 2 and
                        // LoadFactor 0.5 give 720 units.
                        objclsGetED.EDLoad = objclsGetED.LampWatt / 1000;
                        if (objclsGetED.FeederType == "RURAL" && objclsGetED.EDLoad < 1)
                        {
                            objclsGetED.Units = 360 * objclsGetED.LoadFactor;
                        }
                        else if (objclsGetED.FeederType == "URBAN" && objclsGetED.EDLoad < 1)
                        {
                            objclsGetED.Units = 720 * objclsGetED.LoadFactor;
                        }
                        else
                        {
                            objclsGetED.Units = 720 * objclsGetED.EDLoad * objclsGetED.LoadFactor;
                        }
                        // AverageUnits is recorded here because tariff 332 later takes its units
                        // from AverageUnits × BM.
                        objclsGetED.AverageUnits = objclsGetED.Units;
                    }  //23.5 sep 2013
                    treatUnits = objclsGetED.Units; //38# scheme
                    if (objclsGetED.GJ_is_eligible == 1) //for GJ 
                    {
                        if (objclsGetED.Units >= treatUnits)
                        {
                            objclsGetED.Units = treatUnits;
                        }
                        else
                        {
                            objclsGetED.Units = objclsGetED.Units;
                        }
                    }
                    //Round the reading if meter status is 2, 7, 35, 37, 1, 15 or 34
                    if (sCurMnthMeterStatus1.Equals("2") || sCurMnthMeterStatus1.Equals("7") || sCurMnthMeterStatus1.Equals("35") || sCurMnthMeterStatus1.Equals("37") || sCurMnthMeterStatus1.Equals("1") || sCurMnthMeterStatus1.Equals("15") || sCurMnthMeterStatus1.Equals("34"))
                    {

                        // For the listed meter statuses, client 200 keeps fractional units. Other
                        // clients are rounded with Math.Round's default to-even rule, so 12.5
                        // becomes 12 and 13.5 becomes 14.
                        if (objclsGetED.ClientCode == 200)
                        {
                            objclsGetED.Units = objclsGetED.Units;
                        }
                        else
                        {
                            objclsGetED.Units = Math.Round(objclsGetED.Units);
                        }
                    }

                    //end of round


                    if ((objclsGetED.Units > 0) || (objclsGetED.Units <= 0 && objclsGetED.ClientCode == 200) || (objclsGetED.Units == 0 && objclsGetED.TariffCode == 110 && objclsGetED.ClientCode == 100))   //added 17.7 for oa
                    {
                        //for 110 and 110A open access settlement for residential we are not calculating wheeling 
                        if (objclsGetED.dOpenAccessConsumed > 0 && objclsGetED.ClientCode == 100)
                        {
                            // Adjustments run only when units are positive, or the client is 200
                            // (any units), or units are exactly 0 for tariff 110 of client 100.
                            // For client 100 with open-access consumption, the reading is replaced
                            // by the sum of the four TOD billed consumptions, and that sum is kept
                            // as OpenAccessUnits.
                            objclsGetED.Units = objclsGetED.dTODMorningBillConsp + objclsGetED.dTODNormalBillConsp + objclsGetED.dTODOnBillConsp + objclsGetED.dTODOffBillConsp;
                            objclsGetED.OpenAccessUnits = objclsGetED.Units;
                        }
                        else if (objclsGetED.dOpenAccessConsumed > 0 && objclsGetED.ClientCode == 200)
                        {
                            // Client 200 deducts open-access consumption from the reading. A
                            // result below zero is clamped to 0 further down.
                            objclsGetED.Units = objclsGetED.Units - objclsGetED.dOpenAccessConsumed;
                        }
                       //end of wheeling
                        if (objclsGetED.dTotalWheeledEnergy > 0)
                        {
                            // dTotalWheeledEnergy is a decimal, so Units is converted for the
                            // comparison. Wheeled energy above the units zeroes them and leaves
                            // WheeledUnits untouched. Otherwise the units are reduced, for example
                            // 500 − 200 = 300, and WheeledUnits stores the remainder.
                            if (objclsGetED.dTotalWheeledEnergy > Convert.ToDecimal(objclsGetED.Units))
                            {
                                objclsGetED.Units = 0;
                            }
                            else
                            {
                                objclsGetED.Units = objclsGetED.Units - Convert.ToDouble(objclsGetED.dTotalWheeledEnergy);
                                objclsGetED.WheeledUnits = objclsGetED.Units;
                            }

                        }
                         if (objclsGetED.AssessedUnits > 0)
                        {
                            // Assessed units are added after wheeling, so they are never offset by
                            // wheeled energy.
                            objclsGetED.Units = objclsGetED.Units + Convert.ToDouble(objclsGetED.AssessedUnits);
                        }
                        //add net consumption from secondary side with 3% loss if available until meter is okay
                        if (objclsGetED.dNetConsumptionSecondary > 0 && !(sCurMnthMeterStatus1.Equals("2") || sCurMnthMeterStatus1.Equals("35") || sCurMnthMeterStatus1.Equals("7")))
                        {
                            // Secondary-side consumption is added together with 3% of itself,
                            // except for statuses 2, 35 and 7. For example, 200 units plus a
                            // secondary of 1000 gives 200 + 30 + 1000 = 1230.
                            objclsGetED.Units = (objclsGetED.dNetConsumptionSecondary * 0.03) + objclsGetED.Units;
                            objclsGetED.Units = objclsGetED.dNetConsumptionSecondary + objclsGetED.Units;
                        }

                        //Export of bulk supply sub meter consumption(client code 200)
                        if (objclsGetED.dSubMeterConsumption != 0)
                        {
                            // Sub-meter consumption is subtracted. A negative dSubMeterConsumption
                            // therefore increases the units.
                            objclsGetED.Units = objclsGetED.Units - Convert.ToDouble(objclsGetED.dSubMeterConsumption);
                        }

                        // This clamp runs after every subtraction above, so the later division and
                        // multiplication never start from a negative value.
                        if (objclsGetED.Units < 0)
                        {
                            objclsGetED.Units = 0;
                        }
                        if (objclsGetED.NoofConn > 1) // for the bulk energy consumer fetched only if service available in corresponding measurement table
                        {
                            // Bulk supply is split per connection, for example 900 units over 3
                            // connections gives 300 each. GJ_Units is split the same way.
                            // CalculateElectricityDuty multiplies the duty back by NoofConn at the
                            // end.
                            objclsGetED.Units = objclsGetED.Units / objclsGetED.NoofConn;
                            objclsGetED.GJ_Units = objclsGetED.GJ_Units / objclsGetED.NoofConn;
                        } //bulk supply the units * no of connection ends 

                        if ((objclsGetED.ClientCode == 200 && objclsGetED.TariffCode == 642) || objclsGetED.TariffCode == 332)
                                {
                                     // Client 200 with tariff 642, and any tariff 332, are scaled
                                     // by BM. For tariff 332 this value is replaced again at the
                                     // end of the block.
                                     objclsGetED.Units = objclsGetED.Units * objclsGetED.BM;
                                }
                        double LTUnits;
                        LTUnits = 0;
                        //CHECK FOR CA points 
                         if ((sCurMnthMeterStatus1 != "35") && (objclsGetED.TariffCategory == "HT") && (objclsGetED.Mtr_Connected == 1) && (objclsGetED.ClientCode == 200) && (objclsGetED.LTHT_Flag == 0) && !(sCurMnthMeterStatus1.Equals("2") || sCurMnthMeterStatus1.Equals("7")))   //need to call the units as mail
                        {
                           //CalculatingLoss of 3% for HT consumer.
                            LTUnits = objclsGetED.Units * 0.03;
                            // HT meters of client 200 with LTHT_Flag 0 and status not 35, 2 or 7
                            // get a 3% loss added, so 1000 units become 1030. LTUnits records the
                            // 30.
                            objclsGetED.Units = objclsGetED.Units + objclsGetED.Units * 0.03;
                         }

                        //Added on 11.02.2014
                        else if ((objclsGetED.TariffCategory == "HT") && (objclsGetED.Mtr_Connected == 1) && (objclsGetED.ClientCode == 200) && (sCurMnthMeterStatus1 != "35") && !(sCurMnthMeterStatus1.Equals("2") || sCurMnthMeterStatus1.Equals("7")))
                        {
                             // The same HT case with LTHT_Flag set adds 3% only on the units above
                             // MCUnits. For example, 1000 units with 400 MCUnits become 1000 + 600
                             // × 0.03 = 1018.
                             objclsGetED.Units = objclsGetED.Units + ((objclsGetED.Units - objclsGetED.MCUnits) * 0.03);
                          }
                        if (objclsGetED.TariffCode == 332)
                        {
                            // Tariff 332 ends with AverageUnits × BM, which discards every
                            // adjustment made above for this meter.
                            objclsGetED.Units = (objclsGetED.AverageUnits) * comrate;
                        }
                    }
                    // A meter that skipped the adjustment block still adds its possibly rounded
                    // reading, which can be zero or negative for clients other than 200.
                    sUnits += objclsGetED.Units;
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace intact.
                throw;
            }
            return sUnits;
        }

        // CalculationOfElectricityDuty : Function for the Calculation of Electricity Duty
        public GetElectricityDuty CalculateElectricityDuty(GetElectricityDuty objGetED)
        {
            // Works in two stages. First it fixes the billable units, either by calling
            // CalculateTwoMeterEDUnits or by running the single-meter adjustments. Then it divides
            // those units across the tariff-change rows of the reading period and prices each
            // share. The duty and the final units end up on objclsGetED of the instance it
            // returns, which is the one passed in.
            try
            {
                clsGetElectricityDuty objclsGetED = objGetED.objclsGetED;
                // Duty starts at 0. With no tariff-change rows the loop below never runs, so the
                // duty stays 0 through the bulk and rounding steps.
                objclsGetED.ElectricityDuty = 0;
                double sNoOfMonths = NoofMonths(1, objclsGetED.sReadingDate, objclsGetED.Daydiff);
                double sTotAmount = 0;
                double sRemUnits = 0;
                double useLoad = 0;
                double BM = objclsGetED.BM;
                double DemandDifference = 0;
                int AverageGutterLights;
                string sCurMnthMeterStatus = objclsGetED.sCurMnthMeterStatus;
                double treatUnits;

                objclsGetED.EDUnits = objclsGetED.Units;
                #region Get Units
                // The two-meter total replaces the single-meter adjustments entirely, including
                // the status rounding and the loss additions.
                if (objclsGetED.TwoMeterFlag == 1) // Calculate 2 Meter Units
                {
                    objclsGetED.Units = CalculateTwoMeterEDUnits(objGetED);
                }
                else
                {
                    if (objclsGetED.TariffCode == 642) // 23.5 sep 2013
                    {
                        // This is the same lamp-wattage rule for tariff 642 as in
                        // CalculateTwoMeterEDUnits, applied to the account's single reading.
                        objclsGetED.EDLoad = objclsGetED.LampWatt / 1000;
                        if (objclsGetED.FeederType == "RURAL" && objclsGetED.EDLoad < 1)
                        {
                            objclsGetED.Units = 360 * objclsGetED.LoadFactor;
                        }
                        else if (objclsGetED.FeederType == "URBAN" && objclsGetED.EDLoad < 1)
                        {
                            objclsGetED.Units = 720 * objclsGetED.LoadFactor;
                        }
                        else
                        {
                            objclsGetED.Units = 720 * objclsGetED.EDLoad * objclsGetED.LoadFactor;
                        }
                        objclsGetED.AverageUnits = objclsGetED.Units;

                    }   //23.5 sep 2013
                        //end of lamp watt

                    treatUnits = objclsGetED.Units; //38# scheme
                    if (objclsGetED.GJ_is_eligible == 1) //for GJ 
                    {
                        if (objclsGetED.Units >= treatUnits)
                        {
                            objclsGetED.Units = treatUnits;
                        }
                        else
                        {
                            objclsGetED.Units = objclsGetED.Units;
                        }
                    }
                    //Round the reading if meter status is 2, 7, 35, 37, 1, 15 or 34
                    if (sCurMnthMeterStatus.Equals("2") || sCurMnthMeterStatus.Equals("7") || sCurMnthMeterStatus.Equals("35") || sCurMnthMeterStatus.Equals("37") || sCurMnthMeterStatus.Equals("1") || sCurMnthMeterStatus.Equals("15") || sCurMnthMeterStatus.Equals("34"))
                    {
                        if (objclsGetED.ClientCode == 200)
                        {
                            objclsGetED.Units = objclsGetED.Units;
                        }
                        else
                        {
                            // Here the status tested is the account-level sCurMnthMeterStatus, not
                            // a per-meter status. Non-200 clients get to-even rounding, so 99.5
                            // becomes 100 and 98.5 becomes 98.
                            objclsGetED.Units = Math.Round(objclsGetED.Units);
                        }
                    }

                    // Units that fail all three conditions keep their raw or rounded value and go
                    // on to slab pricing unchanged.
                    if ((objclsGetED.Units > 0) || (objclsGetED.Units <= 0 && objclsGetED.ClientCode == 200) || (objclsGetED.Units == 0 && objclsGetED.TariffCode == 110 && objclsGetED.ClientCode == 100))   //added 17.7 for oa
                    {
                        //for 110 and 110A open access settlement for residential we are not calculating wheeling 
                        if (objclsGetED.dOpenAccessConsumed > 0 && objclsGetED.ClientCode == 100)
                        {
                            // For client 100 with open access, the four TOD billed consumptions
                            // replace the reading, and the sum is kept as OpenAccessUnits.
                            objclsGetED.Units = objclsGetED.dTODMorningBillConsp + objclsGetED.dTODNormalBillConsp + objclsGetED.dTODOnBillConsp + objclsGetED.dTODOffBillConsp;
                            objclsGetED.OpenAccessUnits = objclsGetED.Units;
                        }
                        else if (objclsGetED.dOpenAccessConsumed > 0 && objclsGetED.ClientCode == 200)
                        {
                            objclsGetED.Units = objclsGetED.Units - objclsGetED.dOpenAccessConsumed;
                        }
                        //end of 110 and 110A open access settlement for residential we are not calculating wheeling 
                        if (objclsGetED.dTotalWheeledEnergy > 0)//wheeling for consumer
                        {
                            // When wheeled energy exceeds the units, the units become zero.
                            // Otherwise the wheeled amount is deducted and the remainder is stored
                            // in WheeledUnits.
                            if (objclsGetED.dTotalWheeledEnergy > Convert.ToDecimal(objclsGetED.Units))
                            {
                                objclsGetED.Units = 0;
                            }
                            else
                            {
                                objclsGetED.Units = objclsGetED.Units - Convert.ToDouble(objclsGetED.dTotalWheeledEnergy);
                                objclsGetED.WheeledUnits = objclsGetED.Units;
                            }
                        }

                        if (objclsGetED.AssessedUnits > 0) // for assessed units
                        {
                            objclsGetED.Units = objclsGetED.Units + Convert.ToDouble(objclsGetED.AssessedUnits);
                        }
                        //add net consumption from secondary side if available until meter is okay The Net Consumption is in terms of Secondary units so the loss of %3 is calculated in addition
                        if (objclsGetED.dNetConsumptionSecondary > 0 && !(sCurMnthMeterStatus.Equals("2") || sCurMnthMeterStatus.Equals("35") || sCurMnthMeterStatus.Equals("7")))
                        {
                            // The secondary consumption and its 3% are added in two steps. For
                            // example, a secondary of 500 on 100 units gives 100 + 15 + 500 = 615.
                            objclsGetED.Units = (objclsGetED.dNetConsumptionSecondary * 0.03) + objclsGetED.Units;
                            objclsGetED.Units = objclsGetED.dNetConsumptionSecondary + objclsGetED.Units;
                        }

                        //Export of bulk supply sub meter consumption(client code 200)
                        if (objclsGetED.dSubMeterConsumption != 0)
                        {
                            objclsGetED.Units = objclsGetED.Units - Convert.ToDouble(objclsGetED.dSubMeterConsumption);
                        }

                        if (objclsGetED.Units < 0)
                        {
                            // Negative units are floored at zero before any per-connection split
                            // or BM scaling.
                            objclsGetED.Units = 0;
                        }
                        if (objclsGetED.NoofConn > 1) // for the bulk energy consumer fetched only if service available in corresponding measurement table
                        {
                            // The per-connection share is priced here. The duty is multiplied by
                            // NoofConn after the slab loop.
                            objclsGetED.Units = objclsGetED.Units / objclsGetED.NoofConn;
                            objclsGetED.GJ_Units = objclsGetED.GJ_Units / objclsGetED.NoofConn;
                        } //bulk supply the units * no of connection ends 

                        if ((objclsGetED.ClientCode == 200 && objclsGetED.TariffCode == 642) || objclsGetED.TariffCode == 332)
                        {
                            objclsGetED.Units = objclsGetED.Units * objclsGetED.BM;
                        }

                        //CHECK FOR CA points 
                        double LTUnits;
                        LTUnits = 0;
                        // This condition reads objclsGetED.sCurMnthMeterStatus directly for 35 and
                        // the local copy for 2 and 7; both come from the same field. HT units of
                        // client 200 with LTHT_Flag 0 grow by 3%.
                        if ((objclsGetED.sCurMnthMeterStatus != "35") && (objclsGetED.TariffCategory == "HT") && (objclsGetED.Mtr_Connected == 1) && (objclsGetED.ClientCode == 200) && (objclsGetED.LTHT_Flag == 0) && !(sCurMnthMeterStatus.Equals("2") || sCurMnthMeterStatus.Equals("7")))   //need to call the units as mail
                        {
                           //CalculatingLoss of 3% for HT consumer
                            LTUnits = objclsGetED.Units * 0.03;
                            objclsGetED.Units = objclsGetED.Units + objclsGetED.Units * 0.03;
                            //END OF CA Points calculation
                        }

                        //Added on 11.02.2014 Considering PRE's reading the % loss is subtracted 
                        else if ((objclsGetED.TariffCategory == "HT") && (objclsGetED.Mtr_Connected == 1) && (objclsGetED.ClientCode == 200) && (objclsGetED.sCurMnthMeterStatus != "35") && !(sCurMnthMeterStatus.Equals("2") || sCurMnthMeterStatus.Equals("7")))
                        {
                            // For an HT meter with LTHT_Flag set, 3% is applied only to units
                            // above MCUnits. For example, 800 units with MCUnits 200 give 800 + 18
                            // = 818.
                            objclsGetED.Units = objclsGetED.Units + ((objclsGetED.Units - objclsGetED.MCUnits) * 0.03);
                        }

                        if (objclsGetED.TariffCode == 332)
                        {
                            // Tariff 332 takes AverageUnits × BM, overriding the BM scaling done
                            // just above.
                            objclsGetED.Units = (objclsGetED.AverageUnits) * BM;
                        }

                    }
                }
                #endregion

                // dummy becomes the BPLUM_TO_METERED argument of GetEDCharges and UpdateECSlab. It
                // is 1 only for a row whose BPLUM_TO_BPLM is 1 and whose tariff is 113.
                int dummy = 0;
                int TempTariffBPLUM = 0;
                // FinalUnits keeps the fully adjusted total before it is split across tariff rows.
                // BPLUM rows are priced on this total rather than on their share.
                objclsGetED.FinalUnits = objclsGetED.Units;
                #region for ED Slab 
                double TempTariffBM = 0;
                string TempTariffCategory = "";
                int TempTariffCode = 0;
                double TempMCConsump = 0;

                DataTable dttarifftempEC;

                // Each returned row gives a bm, mcunits, tariff, category, BPLUM_TO_BPLM and
                // eff_to for the period between the previous and current reading dates, and each
                // row is priced separately below.
                dttarifftempEC = GetTariffChangeSlab(objclsGetED.AccountId, objclsGetED.sReadingDate, objclsGetED.PreveiousReadingDate); //get tariff change details


                for (int i = 0; i < dttarifftempEC.Rows.Count; i++)
                {
                    // The first pass sums bm into TempTariffBM and mcunits into TempMCConsump over
                    // all rows. For example, rows with bm 1 and 2 give 3. Unlike tariff and
                    // category, bm and mcunits are converted without a null check.
                    TempTariffBM = TempTariffBM + Convert.ToDouble(dttarifftempEC.Rows[i]["bm"]);
                    // TempMCConsump sums the mcunits of every row.
                    TempMCConsump = TempMCConsump + Convert.ToDouble(dttarifftempEC.Rows[i]["mcunits"]);
                    objclsGetED.TempMCConsump = TempMCConsump;
                }

                double AssingUnits;
                AssingUnits = 0;
                // AssingUnits holds the adjusted total because Units is overwritten with each
                // row's share inside the loop.
                AssingUnits = objclsGetED.Units;

                //to merge tariff change slabs
                for (int i = 0; i < dttarifftempEC.Rows.Count; i++)
                {
                    // BM now holds the current row's bm and no longer the account's BM read at the
                    // start.
                    BM = Convert.ToDouble(dttarifftempEC.Rows[i]["bm"]);
                    objclsGetED.TempMCUnits = Convert.ToDouble(dttarifftempEC.Rows[i]["mcunits"]);
                    // TariffCode is overwritten with the row's tariff, or 0 when null, so
                    // GetEDCharges prices this period's tariff. The last row's tariff stays on the
                    // record after the loop.
                    objclsGetED.TariffCode = (dttarifftempEC.Rows[i]["tariff"] is System.DBNull) ? 0 : Convert.ToInt32(dttarifftempEC.Rows[i]["tariff"]);
                    TempTariffCategory = (dttarifftempEC.Rows[i]["category"] is System.DBNull) ? "" : Convert.ToString(dttarifftempEC.Rows[i]["category"]);
                    TempTariffCode = (dttarifftempEC.Rows[i]["tariff"] is System.DBNull) ? 0 : Convert.ToInt32(dttarifftempEC.Rows[i]["tariff"]);
                    TempTariffBPLUM = (dttarifftempEC.Rows[i]["BPLUM_TO_BPLM"] is System.DBNull) ? 0 : Convert.ToInt32(dttarifftempEC.Rows[i]["BPLUM_TO_BPLM"]);


                    if ((TempTariffBPLUM == 1) && (objclsGetED.TariffCode == 113))
                    {
                        dummy = 1;
                    }
                    else
                    {
                        dummy = 0;
                    }
                    // Tariff 231 clears BPL_DLT_Flag for the rest of the calculation.
                    if (objclsGetED.TariffCode == 231)
                    {
                        objclsGetED.BPL_DLT_Flag = 0;
                    }
                    if (objclsGetED.TempMCUnits > 0)
                    {
                        // MCUnitsFlag is never reset inside the loop. Once any row has mcunits
                        // above zero, that row and every later row take the mcunits branch, even
                        // when their own mcunits is 0.
                        objclsGetED.MCUnitsFlag = 1;
                    }
                    // The row's eff_to picks the tariff date whose slabs apply.
                    // GetRecenttariffDateByDate must return at least one row, or Rows[0] throws.
                    DataTable dtEDTariffTemaperDate = GetRecenttariffDateByDate(Convert.ToString(dttarifftempEC.Rows[i]["eff_to"]));

                    objclsGetED.TariffDate = dtEDTariffTemaperDate.Rows[0]["tariff_date"].ToString();

                    if (objclsGetED.MCUnitsFlag == 1)
                    {
                        // The per-BM share comes from the row's mcunits, for example 120 / 2 = 60.
                        // With total MC consumption and no row flag, the share is (total − all
                        // mcunits) / row bm. Otherwise it is total / summed bm, for example 900 /
                        // 3 = 300.
                        objclsGetED.Units = objclsGetED.TempMCUnits;
                        objclsGetED.Units = objclsGetED.Units / BM;
                    }
                    else if ((objclsGetED.TariffCategory == "HT" && objclsGetED.TempMCConsump > 0 && objclsGetED.Mtr_Connected == 1))
                    {
                        objclsGetED.Units = AssingUnits - objclsGetED.TempMCConsump;
                        objclsGetED.Units = objclsGetED.Units / BM;
                    }
                    else if (objclsGetED.TempMCConsump > 0)
                    {
                        objclsGetED.Units = AssingUnits - objclsGetED.TempMCConsump;
                        objclsGetED.Units = objclsGetED.Units / BM;
                    }
                    else
                    {
                        objclsGetED.Units = AssingUnits / TempTariffBM;
                    }
                    // MainUnits saves the share so Units can be restored at the end of the
                    // iteration, after GetEDCharges has used it.
                    objclsGetED.MainUnits = objclsGetED.Units;

                    objGetED.objclsGetED = objclsGetED;
                    // GetEDCharges may switch TariffCode to 212 on the record. It leaves the row's
                    // unscaled duty in objclsGetEDTemp.TempED.
                    objGetED = GetEDCharges(objGetED, objclsGetED.Units, objclsGetED.GJ_Units, dummy);

                    // UpdateECSlab multiplies this row's slabs by the row's bm into
                    // lstEDSlabDetailsTemp and empties lstEDSlabDetails for the next row.
                    objGetED = UpdateECSlab(BM, 1, objGetED, dummy);

                    objclsGetED = objGetED.objclsGetED;

                    // objclsGetEDTemp here is this instance's field, which holds GetEDCharges'
                    // result when objGetED is this instance. A BPLUM row multiplies TempED by
                    // FinalUnits, and any other row multiplies it by its bm. For example, TempED
                    // 1.5 with bm 2 adds 3.
                    if (TempTariffBPLUM == 1)
                    {
                        objclsGetEDTemp.TempTariffED = objclsGetEDTemp.TempTariffED + (objclsGetEDTemp.TempED * objclsGetEDTemp.FinalUnits);
                    }
                    else
                    {
                        objclsGetEDTemp.TempTariffED = objclsGetEDTemp.TempTariffED + (objclsGetEDTemp.TempED * BM);
                    }

                    // TempED is zeroed so the next row's total is not counted twice. TempTariffED
                    // is not reset here, so it builds on the value it held on entry.
                    objclsGetEDTemp.TempED = 0;
                    objclsGetED.ElectricityDuty = objclsGetEDTemp.TempTariffED;

                    objclsGetED.Units = objclsGetED.MainUnits;

                }
                #endregion //to merge tariff change 
                //for the bulk energy consumer ED is calculated here 
                if (objclsGetED.NoofConn > 1)
                {
                    double dbllastEC;
                    // For bulk supply, the "0##.##" format rounds the duty to two decimals (with
                    // at least three integer digits) before it is multiplied back by NoofConn. For
                    // example, 12.344 becomes 12.34, and 12.34 × 3 gives 37.02. BulksupplyDetails
                    // records the same product as text.
                    dbllastEC = (Convert.ToDouble(objclsGetED.ElectricityDuty.ToString("0##.##")) * objclsGetED.NoofConn);
                    objclsGetED.BulksupplyDetails = "Total ElectricityDuty = "+ Convert.ToDouble(objclsGetED.ElectricityDuty.ToString("0##.##")) + " x " + objclsGetED.NoofConn + "";
                    objclsGetED.ElectricityDuty = dbllastEC;
                }//bulk supply ED Ends here
                // EC is rounded to 2 decimal points
                objclsGetED.ElectricityDuty = Math.Round((objclsGetED.ElectricityDuty * 100), 0, MidpointRounding.AwayFromZero) / 100;
                // The line above rounds to cents away from zero, for example 37.026 × 100 =
                // 3702.6, which rounds to 3703 and gives 37.03. This format round trip then leaves
                // the two-decimal value as it is.
                objclsGetED.ElectricityDuty = Convert.ToDouble(objclsGetED.ElectricityDuty.ToString("0##.##"));
                
                // The reported Units becomes objclsGetEDTemp.Units × TempTariffBM, for example 300
                // × 3 = 900. Client 200 stays unrounded. Other clients are rounded to two decimals
                // for HT with the listed statuses.
                if ((objclsGetED.TariffCategory == "HT") && (sCurMnthMeterStatus.Equals("2") || sCurMnthMeterStatus.Equals("7") || sCurMnthMeterStatus.Equals("35") || sCurMnthMeterStatus.Equals("37") || sCurMnthMeterStatus.Equals("1") || sCurMnthMeterStatus.Equals("15") || sCurMnthMeterStatus.Equals("34")))
                {

                    if (objclsGetED.ClientCode == 200)
                    {
                        objclsGetED.Units = objclsGetEDTemp.Units * TempTariffBM;
                    }
                    else
                    {
                        objclsGetED.Units = Math.Round(objclsGetEDTemp.Units * TempTariffBM, 2);
                    }
                }

                else
                {
                    // Outside that HT case, non-200 clients get whole units using to-even
                    // rounding, and client 200 again keeps the exact product.
                    if (objclsGetED.ClientCode == 200)
                    {
                        objclsGetED.Units = objclsGetEDTemp.Units * TempTariffBM;
                    }
                    else
                    {
                        objclsGetED.Units = Math.Round(objclsGetEDTemp.Units * TempTariffBM);
                    }
                }
                //end of round

            }
            catch (Exception)
            {
                throw;
            }
            // The record is stored back on the instance passed in, which is also the return value.
            objGetED.objclsGetED = objclsGetED;
            return objGetED;
        }

        // to get Energy Charges for the corresponding tariff code and then Calculate energy Cahrges.

        public GetElectricityDuty GetEDCharges(GetElectricityDuty objGetECTemp, double sUnits, double GJ_units, int BPLUM_TO_METERED = 0)
        {
            // Prices one tariff row's units against the slab rows returned by GetEDChargesBL and
            // adds one lstEDSlabDetails entry per priced slab. The total goes into TempED, and
            // objclsGetEDTemp is pointed at the priced record. The rows are walked in the order
            // the database returns them.
            try
            {
                double greenCSlab = 30; //for green category the slab limit is 30 units
                clsGetElectricityDuty objclsgetec = objGetECTemp.objclsGetED;
                //CalculatingGreen Category
                if (objclsgetec.Units > 40 && objclsgetec.TariffCode == 110 && objclsgetec.ClientCode == 100) 
                {
                    // Green-category switch, tested on the record's Units rather than on sUnits.
                    // Client 100 on tariff 110 above 40 units, or client 200 on tariff 111 above
                    // 30, is priced as 212, and the new code stays on the record.
                    objclsgetec.TariffCode = 212;
                }
                else if (objclsgetec.Units > greenCSlab && objclsgetec.TariffCode == 111 && objclsgetec.ClientCode == 200)
                {
                    objclsgetec.TariffCode = 212;
                }
                

                if (objclsgetec.ClientCode == 100)
                {

                    // Client 100 units are rounded to three decimals before comparing against slab
                    // bounds.
                    sUnits = Math.Round(sUnits, 3);
                    GJ_units = Math.Round(GJ_units, 3);
                }

                double sRemUnits = 0;
                double UNITSTOCONSIDER = 0;
                // GJ eligibility is read from this instance's objclsGetED. When it is set, the
                // slab walk runs on GJ units, and UNITSTOCONSIDER keeps sUnits for the EDType 2
                // charge.
                if (objclsGetED.GJ_is_eligible == 1) //for GJ 
                {
                    sRemUnits = GJ_units;
                    UNITSTOCONSIDER = sUnits;
                }
                else
                {
                    sRemUnits = sUnits;
                }

               //  GET ED DETAILS ACCORDING TO TARIFF CODE
                DataTable dttarifftempEC = GetEDChargesBL(objclsgetec.TariffCode, objclsgetec.TariffDate, sRemUnits);
 
                double sTotEDChrgSlab = 0;
                double sRemEDChrgUnits = 0;
                foreach (DataRow drEC in dttarifftempEC.Rows)
                {
                    int EDType = Convert.ToInt32(drEC["edtype"]);
                    double FromUnits = Convert.ToDouble(drEC["fromunits"]);
                    double ToUnits = Convert.ToDouble(drEC["tounits"]);
                    double Rate = Convert.ToDouble(drEC["rate"]);
                    int sequence = Convert.ToInt32(drEC["sequence"]);
                    // A null minimumamnt counts as 0, which disables the minimum checks. The other
                    // columns are converted without null checks.
                    double MinimumAmount = (drEC["minimumamnt"] is System.DBNull) ? (double)0 : Convert.ToDouble(drEC["minimumamnt"]);
                    int LoadType = Convert.ToInt32(drEC["loadtype"]);
                    // A loadtype of 1 shows as KWH and 2 as HP. Any other value shows as KVA, or
                    // as KVAh for client 200.
                    string ecUnits = (LoadType == 1) ? "KWH" : (LoadType == 2) ? "HP" : "KVA";
                     if (objclsgetec.ClientCode == 200)
                    {
                        ecUnits = (LoadType == 1) ? "KWH" : (LoadType == 2) ? "HP" : "KVAh";
                    }
                    // For EDType 2, only the first row that matches is priced, and the loop
                    // breaks. A minimum amount or the BPLUM flag sets the total directly instead
                    // of adding to it; a minimum amount also ends the loop.
                    if (EDType == 2)
                    {
                        // For EDType 2, a minimum amount replaces the total rather than adding to
                        // it, and ends the loop. For example, 50 units at 0.5 cost 25, which is
                        // below a minimum of 40, so the total becomes 40.
                        if (MinimumAmount != 0.0 && ((sRemUnits * Rate) < MinimumAmount)) // if slabamount is less than minimum amount then assigned minimum amount
                        {
                            sTotEDChrgSlab = Convert.ToDouble(MinimumAmount);
                            objclsgetec.EDDetails = "                 Minimum Amount : " + MinimumAmount + "\n";
                            objGetECTemp.lstEDSlabDetails.Add(new clsGetElectricityDuty()
                            {
                                EDRateSlab = Rate,
                                EDUnitsSlab = sRemUnits,
                                EDSlabAmount = MinimumAmount,
                                Sequence = sequence,
                                EDUnitofMeasure = ecUnits
                            });
                            break;
                        }
                        //else if the units were converted to tariff change before calculating EC then
                        else if (BPLUM_TO_METERED == 1)
                        {
                            // A BPLUM row sets the total to the bare Rate and does not break, so
                            // each later EDType 2 row can overwrite it. The slab entry shows
                            // GJ_units × Rate.
                            sTotEDChrgSlab = Rate;
                            objGetECTemp.lstEDSlabDetails.Add(new clsGetElectricityDuty()
                              {
                                  EDRateSlab = Rate,
                                  EDUnitsSlab = sRemUnits,
                                  EDSlabAmount = GJ_units * Rate,
                                  Sequence = sequence,
                                  EDUnitofMeasure = ecUnits
                              });
                        }
                            //get the ED details only for the units remaining with active Slabs 
                        else if (Math.Round(sRemUnits, 5) <= Math.Round(ToUnits, 5))
                        {
                            //for HT category end of year bill is calculated in proportion of number of months, hence the units were multiplied with number of days/30 to get the actual units  
                            if (objclsgetec.TariffCategory == "HT")
                            {
                                // The first EDType 2 row whose tounits covers the remaining units
                                // (compared at five decimals) is charged at a flat rate, and then
                                // the loop stops. HT is charged on the full ToUnits, so 80 units
                                // under a 100-unit row at 0.2 cost 20. GJ is charged on
                                // UNITSTOCONSIDER, and any other consumer on the remaining units.
                                sTotEDChrgSlab += ToUnits * Rate;
                                objGetECTemp.lstEDSlabDetails.Add(new clsGetElectricityDuty()
                                {
                                    EDRateSlab = Rate,
                                    EDUnitsSlab = ToUnits,
                                    EDSlabAmount = ToUnits * Rate,
                                    Sequence = sequence,
                                    EDUnitofMeasure = ecUnits
                                });
                            }
                            else
                            {
                                //If the consumer is eligible for GJ then subsidy amount will be calculated based on the units which consumed while giving GJ
                                if (objclsGetED.GJ_is_eligible == 1)
                                {
                                    sTotEDChrgSlab += UNITSTOCONSIDER * Rate;
                                    objGetECTemp.lstEDSlabDetails.Add(new clsGetElectricityDuty()
                                    {
                                        EDRateSlab = Rate,
                                        EDUnitsSlab = UNITSTOCONSIDER,
                                        EDSlabAmount = UNITSTOCONSIDER * Rate,
                                        Sequence = sequence,
                                        EDUnitofMeasure = ecUnits
                                    });
                                }
                                else
                                {
                                    sTotEDChrgSlab += sRemUnits * Rate;
                                    objGetECTemp.lstEDSlabDetails.Add(new clsGetElectricityDuty()
                                    {
                                        EDRateSlab = Rate,
                                        EDUnitsSlab = sRemUnits,
                                        EDSlabAmount = sRemUnits * Rate,
                                        Sequence = sequence,
                                        EDUnitofMeasure = ecUnits
                                    });
                                }
                            }
                            break;
                        }
                    }
                    else
                    {
                        // if slabamount is less than minimum amount then the minimum amount is
                        // added and ends the loop
                        if (MinimumAmount != 0.0 && ((sRemUnits * Rate) < MinimumAmount))
                        {
                            // For other EDTypes, a minimum amount is added to the slabs priced so
                            // far and ends the loop. For example, 10 units at 1 against a minimum
                            // of 15 add 15.
                            sTotEDChrgSlab = sTotEDChrgSlab + Convert.ToDouble(MinimumAmount);
                            objclsgetec.EDDetails = "                 Minimum Amount : " + MinimumAmount + "\n";
                            objGetECTemp.lstEDSlabDetails.Add(new clsGetElectricityDuty()
                                {
                                    EDRateSlab = Rate,
                                    EDUnitsSlab = sRemUnits,
                                    EDSlabAmount = MinimumAmount,
                                    Sequence = sequence,
                                    EDUnitofMeasure = ecUnits
                                });
                            break;
                        }
                        else
                        {
                            if (sRemUnits == 0)
                            {
                                // Once an earlier slab has used up all the units, the next row
                                // returns early with the total so far.
                                objclsgetec.TempED = sTotEDChrgSlab;
                                objGetECTemp.objclsGetEDTemp = objclsgetec;
                                return objGetECTemp;
                            }
                            else
                            {

                                //Get the ED details only for the units remaining with active Slabs 
                                if (ToUnits != sUnits)
                                {
                                    // The slab width counts inclusive bounds. A slab from 0 to 50
                                    // is 50 units wide, and one from 51 to 100 is also 50. When
                                    // tounits equals sUnits, the width is taken as tounits itself.
                                    if (FromUnits == 0)
                                    {
                                        sRemEDChrgUnits = ToUnits - FromUnits;
                                    }
                                    else
                                    {
                                        sRemEDChrgUnits = ToUnits - FromUnits + 1;
                                    }
                                }
                                else
                                {
                                    // to fix the ED issue
                                    sRemEDChrgUnits = ToUnits;
                                }


                                // Units beyond a slab's width fill it and carry the remainder
                                // forward; otherwise the rest is charged here and the remainder
                                // set to 0. For example, 120 units over 0–50 at 1, 51–100 at 2 and
                                // 101–200 at 3 cost 50 + 100 + 60 = 210.
                                if (sRemUnits > sRemEDChrgUnits && sRemEDChrgUnits > 0)
                                {
                                    sRemUnits -= sRemEDChrgUnits;
                                    sTotEDChrgSlab += sRemEDChrgUnits * Rate;
                                    objGetECTemp.lstEDSlabDetails.Add(new clsGetElectricityDuty()
                                        {
                                            EDRateSlab = Rate,
                                            EDUnitsSlab = sRemEDChrgUnits,
                                            EDSlabAmount = sRemEDChrgUnits * Rate,
                                            Sequence = sequence,
                                            EDUnitofMeasure = ecUnits
                                        });
                                }
                                else
                                {
                                    sTotEDChrgSlab += sRemUnits * Rate;
                                    objGetECTemp.lstEDSlabDetails.Add(new clsGetElectricityDuty()
                                        {
                                            EDRateSlab = Rate,
                                            EDUnitsSlab = sRemUnits,
                                            EDSlabAmount = sRemUnits * Rate,
                                            Sequence = sequence,
                                            EDUnitofMeasure = ecUnits
                              
                                        });
                                    sRemUnits = 0;

                                }

                            }//else 1
                        }
                    }
                }// foreach
                // When the rows run out, TempED holds the sum of the priced slabs. Units left
                // beyond the last row are not charged.
                objclsgetec.TempED = sTotEDChrgSlab;
                objGetECTemp.objclsGetEDTemp = objclsgetec;
                return objGetECTemp;
            }

            catch (Exception)
            {
                throw;
            }

        }




        // to calculate the ED for given no of Months
        // rank = Tariff Rank.
        // sReadingDate = reading date

        public static double NoofMonths(int Rank, string sReadingDate, int Daydiff)
        {

            // The rank is passed as tariff_year, and the first row's tariff_date is used. An empty
            // result makes Rows[0] throw.
            DataTable dttarifftempltm = GetRecenttariffDate(Rank);
            string TempToTariffDate_tariff_date = dttarifftempltm.Rows[0]["tariff_date"].ToString();
            double diff = 0;
            try
            {
                double Noofdays = getNoofDays(TempToTariffDate_tariff_date, sReadingDate);
               
                if (Daydiff == 1)
                {
                    // For Daydiff 1, the whole days between the tariff date and the reading date
                    // are divided by 30.4375, which equals 365.25 / 12. Convert.ToInt32 then
                    // rounds to the nearest whole number, ties to even, so 76 days give 2 and 77
                    // days give 3.
                    diff = Convert.ToInt32(Convert.ToDateTime(TempToTariffDate_tariff_date).Subtract(Convert.ToDateTime(sReadingDate)).Days / 30.4375);
                }
                else
                {
                    // Otherwise the fractional days from the tariff date to the reading date, plus
                    // one, are divided by 30. For example, 59 days give 2. Math.Abs below removes
                    // the sign when the reading date comes first.
                    diff = Convert.ToDouble((Noofdays + 1) / 30);
                }

            }
            catch (Exception)
            {
                throw;
            }
            return Math.Abs(diff);
        }

        //GetRecenttariffDate:Function is used to get recent tariff date.
        public static DataTable GetRecenttariffDate(int Rank)
        {

            try
            {
                // Each call builds a new PGSqlConnection from the pgSQLPassword app setting and
                // the pgSqlSlave name, then runs the get_tariffdate function.
                PGSqlConnection objData = new PGSqlConnection(System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");

                NpgsqlCommand sqlComm = new NpgsqlCommand("get_tariffdate");

                sqlComm.Parameters.AddWithValue("tariff_year", Rank);

                DataTable dt = objData.FetchDataTable(sqlComm);

                return dt;
            }
            catch (Exception)
            {
                throw;
            }
        }


        //GetRecenttariffDate:Function get details from table by passing reading date

        public static DataTable GetRecenttariffDateByDate(string CurrentReadingDate)
        {
            try
            {
                PGSqlConnection objData = new PGSqlConnection(System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");

                NpgsqlCommand sqlComm = new NpgsqlCommand("get_tariff_currentdate");
                // The date is reformatted as yyyy-MM-dd. A string that cannot be parsed throws
                // before any query runs.
                sqlComm.Parameters.AddWithValue("currentdate", Convert.ToDateTime(CurrentReadingDate).ToString("yyyy-MM-dd"));

                DataTable dt = objData.FetchDataTable(sqlComm);

                return dt;
            }
            catch (Exception)
            {
                throw;
            }
        }

        // this function is used to get number of days between current and next month reading date

        private static double getNoofDays(string prevreadingdate, string sReadingDate)
        {
            try
            {
                // The result is the fractional days from prevreadingdate to sReadingDate. It is
                // negative when sReadingDate is earlier.
                DateTime t1 = Convert.ToDateTime(prevreadingdate);
                DateTime t2 = Convert.ToDateTime(sReadingDate);
                TimeSpan dd = t2 - t1;
                return dd.TotalDays;
            }
            catch (Exception)
            {
                throw;
            }
        }

        // UpdateECSlab : Function for the updation of the ED Temporary List (For interchanging the units and amount based on meter connectection, BM and BPLUM_TO_BPLM)


        public static GetElectricityDuty UpdateECSlab(double BM, int i, GetElectricityDuty objGetEC, int BPLUM_TO_METERED = 0)
        {

            // Copies each unscaled slab from GetEDCharges into lstEDSlabDetailsTemp with
            // bill-level units and amounts, then empties lstEDSlabDetails. The i argument is not
            // read.
            try
            {
                #region Update ELECTRICITY DUTY ChargesTemp
                foreach (clsGetElectricityDuty objclsTempEC in objGetEC.lstEDSlabDetails)
                {
                    if (BPLUM_TO_METERED == 1)
                    {
                        // BPLUM rows show the whole FinalUnits at the slab rate, for example a
                        // rate of 0.5 on 300 units gives 150.
                        double sUnitSlab = objGetEC.objclsGetED.FinalUnits;
                        double sSlabAmount = objclsTempEC.EDRateSlab * objGetEC.objclsGetED.FinalUnits;
                        int Sequence = objclsTempEC.Sequence;
                        objGetEC.lstEDSlabDetailsTemp.Add(new clsGetElectricityDuty()
                        {
                            EDRateSlab = objclsTempEC.EDRateSlab,
                            EDUnitsSlab = sUnitSlab,
                            EDSlabAmount = sSlabAmount,
                            Sequence = Sequence,
                            EDUnitofMeasure = objclsTempEC.EDUnitofMeasure
                        });
                    }
                    else
                    {
                        // Other rows multiply units and amount by the row's bm and round both to
                        // two decimals through "0##.##". For example, 50 units costing 25.5 with
                        // bm 2 become 100 units and 51.
                        double sUnitSlab = objclsTempEC.EDUnitsSlab * BM;
                        double sSlabAmount = objclsTempEC.EDSlabAmount * BM;
                        int Sequence = objclsTempEC.Sequence;
                        sUnitSlab = Convert.ToDouble(sUnitSlab.ToString("0##.##"));
                        sSlabAmount = Convert.ToDouble(sSlabAmount.ToString("0##.##"));
                        objGetEC.lstEDSlabDetailsTemp.Add(new clsGetElectricityDuty()
                        {
                            EDRateSlab = objclsTempEC.EDRateSlab,
                            EDUnitsSlab = sUnitSlab,
                            EDSlabAmount = sSlabAmount,
                            Sequence = Sequence,
                            EDUnitofMeasure = objclsTempEC.EDUnitofMeasure
                        });
                    }
                }
                // Emptying the list keeps the next tariff row's slabs from being scaled twice.
                // lstEDSlabDetailsTemp is left untouched.
                objGetEC.lstEDSlabDetails.Clear();
                
                #endregion
                return objGetEC;
            }
            catch (Exception)
            {
                throw;
            }

        }

        //GetEDChargesBL : function is used to get Electricity duty rate

        public static DataTable GetEDChargesBL(int tariff_code, string TariffDate, double Units)
        {
            try
            {
                PGSqlConnection objData = new PGSqlConnection(System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");

                NpgsqlCommand sqlComm = new NpgsqlCommand("billgeneration_get_electricity_duty_details");

                sqlComm.Parameters.AddWithValue("tariffcode", tariff_code);
                sqlComm.Parameters.AddWithValue("tariffdate", Convert.ToDateTime(TariffDate).ToString("yyyy-MM-dd"));
                // Units are passed as text made by Convert.ToString, so their format follows the
                // current culture.
                sqlComm.Parameters.AddWithValue("units", Convert.ToString(Units));

                DataTable dt = objData.FetchDataTable(sqlComm);

                return dt;

            }
            catch (Exception)
            {
                throw;
            }
        }
        //function get the tariff change details
        public DataTable GetTariffChangeSlab(string AccountId, string reading_date, string prev_reading_date)
        {
            try
            {
                // The tariff-change rows are fetched for the account between the previous and
                // current reading dates, both reformatted as yyyy-MM-dd. A date that cannot be
                // parsed throws before the query runs.
                PGSqlConnection objData = new PGSqlConnection(System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");

                NpgsqlCommand sqlComm = new NpgsqlCommand("sp_get_bm_months_tariffchange");

                sqlComm.Parameters.AddWithValue("accid", AccountId);
                sqlComm.Parameters.AddWithValue("reading_date", Convert.ToDateTime(reading_date).ToString("yyyy-MM-dd")); 
                sqlComm.Parameters.AddWithValue("prev_reading", Convert.ToDateTime(prev_reading_date).ToString("yyyy-MM-dd"));
               
                DataTable dt = objData.FetchDataTable(sqlComm);

                return dt;

            }
            catch (Exception)
            {
                throw;
            }
        }

    }

}//class end
