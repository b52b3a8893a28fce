/*
 * Computes a consumer's fixed charge for a billing period. It walks the segments a stored
 * procedure returns for the account and reading dates, and prices each one against the slab rates
 * in force on that segment's tariff date. CaluclateFC drives the loop. For each segment it fills
 * the working record, calls GetFCCharge to price the loads across slabs and record one line per
 * slab, then calls UpdateFCSlab to scale those lines by the segment's BM multiplier into a kept
 * list and empty the raw list. Each segment total times BM is added to a running total that
 * becomes FC. The other methods each wrap one database call returning a DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;
using ZALDENIX.PGSQL.DAL;
using System.Configuration;

namespace ZALDENIX.CALCULATION
{
    public class GetFC
    {      

        /// <summary>
        /// Working record for the account. CaluclateFC reads its inputs and writes FC back to it,
        /// and GetFCCharge changes its tariff code and loads in place.
        /// </summary>
        public clsGetFC objclsGetFC;
        /// <summary>
        /// Set by GetFCCharge to the record it priced. CaluclateFC reads TempFC from it and keeps
        /// the total across segments in its TempLoadChangeFC.
        /// </summary>
        public clsGetFC objclsGetFCTemp;
        /// <summary>
        /// Scaled slab lines kept for every segment of the call. UpdateFCSlab appends to it and
        /// never clears it.
        /// </summary>
        public List<clsGetFC> lstFCSlabDetailsTemp { get; set; } = new List<clsGetFC>();
        /// <summary>
        /// Raw slab lines for the segment being priced. GetFCCharge appends to it, and UpdateFCSlab
        /// empties it after copying.
        /// </summary>
        public List<clsGetFC> lstFCSlabDetails { get; set; } = new List<clsGetFC>();

        /// <summary>
        /// Expects objGetFC.objclsGetFC to hold AccountId, both reading dates, ClientCode and the
        /// other inputs the slab pricing reads, and returns the same GetFC with FC set. It reads
        /// objclsGetFCTemp from this instance after GetFCCharge sets it on objGetFC; the two match
        /// when an instance is passed to itself. TempLoadChangeFC is not reset here, so it must be
        /// 0 on entry for FC to cover only this call's segments.
        /// </summary>
        public GetFC CaluclateFC(GetFC objGetFC)
        {
            var objClsGetCal = objGetFC.objclsGetFC;
            // FC starts at 0, so an account with no segments ends with an FC of 0.
            objClsGetCal.FC = 0;
            try
            {
                /// Get Difference of months depends on year ////
                double dMonths = NoofMonths(1, objClsGetCal.sReadingDate, objClsGetCal.Daydiff);

                double noOfDaysLoadSlabWise = 0;

                double dtempBM = 0;

                double FCRate = 0;

                double BM = objClsGetCal.BM;
                int iTempFCDays = 0;

                String ConsumerCategory = "";


                /// GET THE LOAD SLAB BY CONSUMER
                DataTable dtbltempConn = GetLoadSlab(objClsGetCal.AccountId, objClsGetCal.sReadingDate, objClsGetCal.PrevReadingDate);


                // Each row is one segment with its own tariff code, category, loads, BM multiplier
                // and day counts. With no rows the loop is skipped.
                for (int r = 0; r < dtbltempConn.Rows.Count; r++)
                {
                    objClsGetCal.TariffCode = dtbltempConn.Rows[r]["tariff_code"] is DBNull ? 0 : Convert.ToInt32(dtbltempConn.Rows[r]["tariff_code"]);

                    ConsumerCategory = dtbltempConn.Rows[r]["category"] is DBNull ? "" : Convert.ToString(dtbltempConn.Rows[r]["category"]);

                    // san_kw, san_kva and bm are converted without a DBNull check, so a null in
                    // any of them throws.
                    objClsGetCal.Load = Convert.ToDouble(dtbltempConn.Rows[r]["san_kw"]);
                    objClsGetCal.dContractKVALoad = Convert.ToDouble(dtbltempConn.Rows[r]["san_kva"]);


                    // The row's BM replaces the value read from the record at the start. It scales
                    // both the slab lines and the segment total below.
                    BM = Convert.ToDouble(dtbltempConn.Rows[r]["bm"]);


                    // These day and month counts are copied onto every slab line GetFCCharge
                    // records for the segment.
                    objClsGetCal.TotalFCDays = dtbltempConn.Rows[r]["no_of_days"] is DBNull ? 0 : Convert.ToInt32(dtbltempConn.Rows[r]["no_of_days"]);
                    objClsGetCal.TotalFCDaysInMonth = dtbltempConn.Rows[r]["days_in_month"] is DBNull ? 0 : Convert.ToInt32(dtbltempConn.Rows[r]["days_in_month"]);
                    objClsGetCal.TotalFCMonts = dtbltempConn.Rows[r]["months"] is DBNull ? 0 : Convert.ToInt32(dtbltempConn.Rows[r]["months"]);

                    /// CHECK FOR HT CONN 
                    if ((Convert.ToString(dtbltempConn.Rows[r]["category"]) == "HT") || objClsGetCal.TariffCode == 941)
                    {

                        // For HT or tariff 941 the kVA load is never left at 0. Client 200 derives
                        // it from kW divided by 0.9 and rounded to 2 places (45 kW gives 50 kVA).
                        // Other clients copy the kW figure.
                        if (objClsGetCal.dContractKVALoad == 0 && objClsGetCal.Load > 0 && objClsGetCal.ClientCode == 200 && (objClsGetCal.TariffCode == 941 || Convert.ToString(dtbltempConn.Rows[r]["category"]) == "HT"))
                        {
                            objClsGetCal.dContractKVALoad = Math.Round(objClsGetCal.Load / .9, 2);
                            objClsGetCal.dContractKVALoad = objClsGetCal.dContractKVALoad;
                        }
                        else if (objClsGetCal.dContractKVALoad == 0)
                        {
                            objClsGetCal.dContractKVALoad = objClsGetCal.Load;
                        }

                    }
                    else
                    {
                        // Outside HT, client 200 fills a missing kW load from kVA times 0.9, so 50
                        // kVA gives 45 kW.
                        if (objClsGetCal.Load == 0 && objClsGetCal.dContractKVALoad > 0 && objClsGetCal.ClientCode == 200)
                        {
                            objClsGetCal.Load = Math.Round(objClsGetCal.dContractKVALoad * .9, 2);
                        }

                        if (objClsGetCal.dContractKVALoad == 0 && objClsGetCal.Load > 0 && objClsGetCal.ClientCode == 200 && objClsGetCal.TariffCode == 941)
                        {
                            objClsGetCal.dContractKVALoad = Math.Round(objClsGetCal.Load / .9, 2);
                            objClsGetCal.dContractKVALoad = objClsGetCal.dContractKVALoad;
                        }
                    }

                    /// GET THE TARIFF CHANGE DATE BY READING 
                    DataTable dtblTariffDate = GetRecenttariffDateByDate(Convert.ToString(dtbltempConn.Rows[r]["eff_to"]));
                    // The rate date is the tariff change date returned for the segment's eff_to.
                    // An empty result makes Rows[0] throw.
                    objClsGetCal.TariffDate = dtblTariffDate.Rows[0]["tariff_date"].ToString();


                    objGetFC.objclsGetFC = objClsGetCal;
                    // Pricing writes raw lines to objGetFC.lstFCSlabDetails and the segment's
                    // unscaled charge to TempFC.
                    objGetFC = GetFCCharge(objGetFC);


                    /// UPDATE THE FINE SLAB  FINE AMOUNT OF EACH SLAB        
                    objGetFC =  UpdateFCSlab(BM, 1, objGetFC);
                    // The segment charge times BM goes into the running total, and TempFC is then
                    // zeroed. For example, 90 at BM 1 followed by 90 at BM 2 gives 270.
                    objclsGetFCTemp.TempFC = objclsGetFCTemp.TempFC * BM;
                    objclsGetFCTemp.TempLoadChangeFC += objclsGetFCTemp.TempFC;
                    objclsGetFCTemp.TempFC = 0;

                    // The record is read back from objGetFC, so the tariff and load changes made
                    // by GetFCCharge carry into the FC write.
                    objClsGetCal = objGetFC.objclsGetFC;

                    // FC is overwritten with the running total on each pass, so after the last
                    // segment it holds the sum over all segments.
                    objClsGetCal.FC = objclsGetFCTemp.TempLoadChangeFC;



                }

                // Rounds to cents with halves away from zero: 12.3456 becomes 1234.56, then 1235,
                // then 12.35. The format round trip that follows keeps at most two decimals.
                objClsGetCal.FC = Math.Round(objClsGetCal.FC * 100, 0, MidpointRounding.AwayFromZero) / 100;
                objClsGetCal.FC = Convert.ToDouble(objClsGetCal.FC.ToString("0##.##"));


            }
            catch (Exception ex)
            {
                throw ex;
            }

            objGetFC.objclsGetFC = objClsGetCal;
            return objGetFC;

        }


        // GET THE CONSUMER FIXED CHARGE BASED ON THE DATE AND TARIFF CODE AND BILL THEM WITH START RANGE , END RANGE 
        private GetFC GetFCCharge(GetFC objGetFCTemp)
        {
            // Prices the record's loads against every rated slab row for its tariff code and
            // tariff date, and adds one line per slab to lstFCSlabDetails. It then sets TempFC to
            // the total, sets objclsGetFCTemp to the record, and returns the same GetFC.
            var objClsGetCal = objGetFCTemp.objclsGetFC;
            try
            {
                // For client 100, tariff 110 becomes 212 once Units exceed 40. The change stays on
                // the record, so later segments and UpdateFCSlab's rate choice see 212.
                if (objClsGetCal.Units > 40 && objClsGetCal.TariffCode == 110 && objClsGetCal.ClientCode == 100)
                {
                    objClsGetCal.TariffCode = 212;
                }


                /// GET THE FC Charges FROM THE SPECIFIC TARIFF DATE
                DataTable dtblFCCharges = GetFCCharges(objClsGetCal.TariffCode, objClsGetCal.TariffDate);


                // Client 100 bills at least 1 kW and, except on tariff 621, at least 1 HP.
                if (objClsGetCal.Load < 1 && objClsGetCal.ClientCode == 100)
                {
                    objClsGetCal.Load = 1;
                }

                if (objClsGetCal.LoadinHP < 1 && objClsGetCal.TariffCode != 621 && objClsGetCal.ClientCode == 100)
                {
                    objClsGetCal.LoadinHP = 1;
                }

                // With TOD flag 1 and a recorded demand above the contract kW, HP comes from the
                // demand divided by 0.746. Client 100 rounds it to the nearest quarter: 3 kW gives
                // 4.021, times 4 is 16.09, which rounds to 16, so 4.0 HP.
                if (objClsGetCal.TODFlag == 1 && objClsGetCal.Load < objClsGetCal.RecordedBMD && objClsGetCal.ClientCode == 100)
                {
                    objClsGetCal.LoadinHP = Math.Round(((objClsGetCal.RecordedBMD / .746) * 4), 0, MidpointRounding.AwayFromZero) / 4;

                }
                else if (objClsGetCal.TODFlag == 1 && objClsGetCal.Load < objClsGetCal.RecordedBMD && objClsGetCal.ClientCode == 200)
                {
                    objClsGetCal.LoadinHP = (objClsGetCal.RecordedBMD / .746);
                }
                else
                {

                    // Client 200 keeps its loads as given. Other clients round kW and HP to the
                    // nearest quarter: 2.6 is 10.4 quarters, which rounds to 10, so 2.5.
                    if (objClsGetCal.ClientCode == 200)
                    {
                        objClsGetCal.Load = objClsGetCal.Load;
                        objClsGetCal.LoadinHP = objClsGetCal.LoadinHP;
                        objClsGetCal.Load = objClsGetCal.Load;
                    }
                    else
                    {
                        objClsGetCal.Load = Math.Round((objClsGetCal.Load * 4), 0, MidpointRounding.AwayFromZero) / 4;
                        objClsGetCal.LoadinHP = Math.Round((objClsGetCal.LoadinHP) * 4, 0, MidpointRounding.AwayFromZero) / 4;
                        objClsGetCal.Load = objClsGetCal.Load;
                    }

                }

                // Working copies that the slab loop consumes. Each kW, HP or kVA slab subtracts
                // what it charges from its own copy.
                double dContractKWLoad = objClsGetCal.Load;
                double dContractHpLoad = objClsGetCal.LoadinHP;
                var Units = 0.0;
                var FC = 0.0;
                double dContractHP = 0;
                double dContractKVALoad = 0;


                // The HP used for slabs is ActualLoadinHP, not the LoadinHP adjusted above. Client
                // 100 rounds it and the kVA load to quarters.
                if (objClsGetCal.ClientCode == 200)
                {
                    dContractHP = objClsGetCal.ActualLoadinHP;
                    dContractKVALoad = objClsGetCal.dContractKVALoad;
                }
                else
                {
                    dContractHP = Math.Round((objClsGetCal.ActualLoadinHP * 4), 0, MidpointRounding.AwayFromZero) / 4;
                    dContractKVALoad = Math.Round((objClsGetCal.dContractKVALoad * 4), 0, MidpointRounding.AwayFromZero) / 4;
                }

                // Rows are taken in the order the procedure returns them, and the fill across
                // slabs depends on that order. Rows with a null rate are skipped.
                foreach (DataRow item in dtblFCCharges.Rows)
                {
                    if (!(item["rate"] is DBNull))
                    {
                        // A null fromload or toload reads as 0. In the branches below, a toload of
                        // 0 marks an open-ended top slab.
                        double dFromLoad = item["fromload"] is DBNull ? 0 : Convert.ToDouble(item["fromload"]);
                        double dToLoad = item["toload"] is DBNull ? 0 : Convert.ToDouble(item["toload"]);
                        double dRate = Convert.ToDouble(item["rate"]);
                        // sequence, loadtype and fc_type are converted without DBNull checks.
                        int iSequence = Convert.ToInt32(item["sequence"]);
                        double dMinimumAmnt = item["minimumamnt"] is DBNull ? 0 : Convert.ToDouble(item["minimumamnt"]);

                        int iLoadType = Convert.ToInt32(item["loadtype"]);
                        int iFCType = Convert.ToInt32(item["fc_type"]);

                        // LastFCRate takes the first rated row's rate and keeps it once it is
                        // nonzero.
                        if (objClsGetCal.LastFCRate == 0)
                        {
                            objClsGetCal.LastFCRate = dRate;
                        }

                        // Client 200 on tariff 821 is charged per connection at the first rated
                        // row's rate. The method then returns at once without reading further
                        // rows.
                        if (objClsGetCal.ClientCode == 200 && objClsGetCal.TariffCode == 821)
                        {
                            FC += (objClsGetCal.NoofConn * dRate);
                            objGetFCTemp.lstFCSlabDetails.Add(new clsGetFC()
                            {
                                FCRateSlab = dRate,
                                FCUnitsSlab = (objClsGetCal.NoofConn),
                                FCSlabAmount = (objClsGetCal.NoofConn * dRate),
                                Sequence = iSequence,
                                FCUnitofMeasure = "KW",
                                TotalFCDays = objClsGetCal.TotalFCDays,
                                TotalFCDaysInMonth = objClsGetCal.TotalFCDaysInMonth,
                                TotalFCMonts = objClsGetCal.TotalFCMonts
                            });

                            objClsGetCal.TempFC = FC;
                            objGetFCTemp.objclsGetFCTemp = objClsGetCal;
                            return objGetFCTemp;
                        }

                        // Slab width: a slab starting at 0 spans toload units, and later slabs
                        // count both ends, so 0-5 and 6-10 are each 5 wide.
                        if (dFromLoad == 0)                                                      
                        {
                            Units = (dToLoad - dFromLoad);
                        }
                        else
                        {
                            Units = (dToLoad - dFromLoad) + 1;
                        }

                        // Example with 7 kW and slabs 0-5 at 10 and 6-0 at 20. The first slab
                        // fills 5 for 50 and leaves 2, and the open slab charges 2 at 20 for 40, a
                        // total of 90. Load types 1 and 2 charge only when TariffCategory is LT.
                        if (iLoadType == 1 && objClsGetCal.TariffCategory == "LT")
                        {
                            // Remaining load above this slab's width fills the whole slab and
                            // carries the rest on; otherwise the remainder is charged here and
                            // zeroed, so later kW slabs add 0.
                            if (dContractKWLoad > Units && dToLoad > 0 && dToLoad != 0)
                            {
                                dContractKWLoad = dContractKWLoad - Units;

                                FC = FC + (Units * dRate);
                                objGetFCTemp.lstFCSlabDetails.Add(new clsGetFC()
                                {
                                    FCRateSlab = dRate,
                                    FCUnitsSlab = Units,
                                    FCSlabAmount = (Units * dRate),
                                    Sequence = iSequence,
                                    FCUnitofMeasure = "KW",
                                    TotalFCDays = objClsGetCal.TotalFCDays,
                                    TotalFCDaysInMonth = objClsGetCal.TotalFCDaysInMonth,
                                    TotalFCMonts = objClsGetCal.TotalFCMonts
                                });
                            }
                            else
                            {
                                FC = FC + (dContractKWLoad * dRate);
                                objGetFCTemp.lstFCSlabDetails.Add(new clsGetFC()
                                {
                                    FCRateSlab = dRate,
                                    FCUnitsSlab = dContractKWLoad,
                                    FCSlabAmount = (dContractKWLoad * dRate),
                                    Sequence = iSequence,
                                    FCUnitofMeasure = "KW",
                                    TotalFCDays = objClsGetCal.TotalFCDays,
                                    TotalFCDaysInMonth = objClsGetCal.TotalFCDaysInMonth,
                                    TotalFCMonts = objClsGetCal.TotalFCMonts
                                });
                                dContractKWLoad = 0;
                            }
                        }
                        else if (iLoadType == 2 && objClsGetCal.TariffCategory == "LT")
                        {
                            // Telescopic slabs compare the remaining HP with the slab's width;
                            // fc_type 2 compares the whole HP with the slab's top.
                            if (dContractHP > (iFCType == 2 ? dToLoad : Units) && dRate > 0 && dToLoad != 0)
                            {
                                // For fc_type 2 this test always holds once the outer one does.
                                // Slabs whose top is below the HP are therefore skipped, and the
                                // first slab reaching it charges the whole HP at its rate. For
                                // example, 7.5 HP with slabs 0-5 at 10 and 6-10 at 15 gives 7.5
                                // times 15, which is 112.5.
                                if (dToLoad < dContractHP && iFCType == 2)
                                {
                                    continue;
                                }

                                dContractHP = dContractHP - Units;

                                FC = FC + (Units * dRate);
                                objGetFCTemp.lstFCSlabDetails.Add(new clsGetFC()
                                {
                                    FCRateSlab = dRate,
                                    FCUnitsSlab = Units,
                                    FCSlabAmount = (Units * dRate),
                                    Sequence = iSequence,
                                    FCUnitofMeasure = "HP",
                                    TotalFCDays = objClsGetCal.TotalFCDays,
                                    TotalFCDaysInMonth = objClsGetCal.TotalFCDaysInMonth,
                                    TotalFCMonts = objClsGetCal.TotalFCMonts
                                });
                            }
                            else
                            {
                                // A zero-rate slab also lands here, charging the remaining HP at 0
                                // and clearing it.
                                FC = FC + (dContractHP * dRate);
                                objGetFCTemp.lstFCSlabDetails.Add(new clsGetFC()
                                {
                                    FCRateSlab = dRate,
                                    FCUnitsSlab = dContractHP,
                                    FCSlabAmount = (dContractHP * dRate),
                                    Sequence = iSequence,
                                    FCUnitofMeasure = "HP",
                                    TotalFCDays = objClsGetCal.TotalFCDays,
                                    TotalFCDaysInMonth = objClsGetCal.TotalFCDaysInMonth,
                                    TotalFCMonts = objClsGetCal.TotalFCMonts
                                });
                                dContractHP = 0;
                            }
                        }
                        // This check is separate from the LT chain, so kVA rows apply in any
                        // category. The first kVA row charges the whole kVA load and zeroes it, so
                        // later kVA rows add 0-unit lines; 50 kVA at 100 gives 5000.
                        if (iLoadType == 3)
                        {
                            FC = FC + (dContractKVALoad * dRate);
                            objGetFCTemp.lstFCSlabDetails.Add(new clsGetFC()
                            {
                                FCRateSlab = dRate,
                                FCUnitsSlab = dContractKVALoad,
                                FCSlabAmount = (dContractKVALoad * dRate),
                                Sequence = iSequence,
                                FCUnitofMeasure = "KVA",
                                TotalFCDays = objClsGetCal.TotalFCDays,
                                TotalFCDaysInMonth = objClsGetCal.TotalFCDaysInMonth,
                                TotalFCMonts = objClsGetCal.TotalFCMonts
                            });

                            dContractKVALoad = 0;
                        }

                        else if (iLoadType == 4)
                        {
                            // Units is the slab's top; an open-ended slab (toload 0) takes the whole
                            // HP load, so it always matches.
                            if (dFromLoad == 0)                                                      
                            {
                                Units = (dToLoad - dFromLoad);
                            }
                            else if (dToLoad == 0 && dContractHP != 0)
                            {
                                Units = dContractHP;
                            }
                            else
                            {
                                Units = dToLoad;
                            }
                            // Type 4 uses HP only to pick the slab but charges the kW load at that
                            // slab's rate, then ends the whole loop. With 0 HP, no type 4 row
                            // charges. For example, 3 HP and 2.25 kW with slabs 0-2 at 50 and 3-5
                            // at 60: the first slab is skipped and the second charges 2.25 at 60,
                            // which is 135.
                            if (dContractHP != 0)
                            {
                                if (dContractHP > Units)
                                {
                                    continue;
                                }
                                FC = FC + (dContractKWLoad * dRate);
                                objGetFCTemp.lstFCSlabDetails.Add(new clsGetFC()
                                {
                                    FCRateSlab = dRate,
                                    FCUnitsSlab = dContractKWLoad,
                                    FCSlabAmount = (dContractKWLoad * dRate),
                                    Sequence = iSequence,
                                    FCUnitofMeasure = "KW",
                                    TotalFCDays = objClsGetCal.TotalFCDays,
                                    TotalFCDaysInMonth = objClsGetCal.TotalFCDaysInMonth,
                                    TotalFCMonts = objClsGetCal.TotalFCMonts
                                });
                                dContractHP = 0;
                                break;
                            }
                        }
                    }

                }

                // TempFC holds the segment's unscaled total, and CaluclateFC multiplies it by BM.
                objClsGetCal.TempFC = FC;
                objGetFCTemp.objclsGetFCTemp = objClsGetCal;
                return objGetFCTemp;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        //UPDATING THE FC SLAB
        public GetFC UpdateFCSlab(double BM, int i, GetFC objGetFC)
        {
            // Copies each raw slab line into lstFCSlabDetailsTemp with its amount multiplied by
            // BM, then empties the raw list so the next segment starts clean. Units are not scaled
            // by BM.
            try
            {

                double dFCCharge = 0;
                double dFCAmount = 0;
                double sqe = 0;
                double iLastRate = 0;


                foreach (var objclsGetContractDemand in objGetFC.lstFCSlabDetails)
                {

                    dFCCharge = objclsGetContractDemand.FCUnitsSlab;
                    // An amount of 50 at BM 2 becomes 100.
                    dFCAmount = objclsGetContractDemand.FCSlabAmount * BM;
                    sqe = objclsGetContractDemand.Sequence;



                    // The format round trips keep at most three decimals for units and two for
                    // amounts.
                    dFCCharge = Convert.ToDouble(dFCCharge.ToString("0##.###"));
                    dFCAmount = Convert.ToDouble(dFCAmount.ToString("0##.##"));

                    // With Is_permanent_flag 2 the kept line doubles both amount and rate, so 100
                    // and 10 become 200 and 20.
                    if (objGetFC.objclsGetFC.Is_permanent_flag == 2)
                    {
                        dFCAmount = dFCAmount * 2;

                        iLastRate = objclsGetContractDemand.FCRateSlab * 2;

                        objGetFC.lstFCSlabDetailsTemp.Add(new clsGetFC()
                        {
                            FCRateSlab = iLastRate,
                            FCUnitsSlab = dFCCharge,
                            FCSlabAmount = dFCAmount,
                            Sequence = Convert.ToInt32(sqe),
                            FCUnitofMeasure = objclsGetContractDemand.FCUnitofMeasure,
                            TotalFCDays = objclsGetContractDemand.TotalFCDays,
                            TotalFCDaysInMonth = objclsGetContractDemand.TotalFCDaysInMonth,
                            TotalFCMonts = objclsGetContractDemand.TotalFCMonts
                        });
                    }
                    else
                    {
                        objGetFC.lstFCSlabDetailsTemp.Add(new clsGetFC()
                        {
                            FCRateSlab = objclsGetContractDemand.FCRateSlab,
                            FCUnitsSlab = dFCCharge,
                            FCSlabAmount = dFCAmount,
                            Sequence = Convert.ToInt32(sqe),
                            FCUnitofMeasure = objclsGetContractDemand.FCUnitofMeasure,
                            TotalFCDays = objclsGetContractDemand.TotalFCDays,
                            TotalFCDaysInMonth = objclsGetContractDemand.TotalFCDaysInMonth,
                            TotalFCMonts = objclsGetContractDemand.TotalFCMonts
                        });
                    }
                }

                // Reads this period's lines before they are cleared. Tariffs 211/212 for client 100
                // use the second slab's rate when there are 2 lines, else the first.
                if ((objGetFC.objclsGetFC.dBMDCalcRate == 0) && (lstFCSlabDetails.Count > 0))
                {
                    // dBMDCalcRate is set only while it is 0, so the first segment that has lines
                    // fixes it for the rest of the call.
                    if ((objGetFC.objclsGetFC.TariffCode == 211 || objGetFC.objclsGetFC.TariffCode == 212) && (objGetFC.objclsGetFC.ClientCode == 100) && (lstFCSlabDetails.Count > 1))
                    {
                        objGetFC.objclsGetFC.dBMDCalcRate = lstFCSlabDetails[1].FCRateSlab;
                    }
                    else
                    {
                        objGetFC.objclsGetFC.dBMDCalcRate = lstFCSlabDetails[0].FCRateSlab;
                    }
                }
                // This must come after the copy and the rate read, because GetFCCharge for the
                // next segment appends to this same list.
                objGetFC.lstFCSlabDetails.Clear();

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return objGetFC;
        }


        /// CALCULATED NO OF MONTH BASED ON FIXED OR RECENT YEAR 
        public static double NoofMonths(int Rank, string sReadingDate, int Daydiff)
        {
            // Reads the first row of get_tariffdate for the given rank. An empty result throws at
            // Rows[0].
            DataTable dtTemp = GetRecenttariffDate(Rank);

            string TariffDate = dtTemp.Rows[0]["tariff_date"].ToString();
            double BillMonths = 0;

            try
            {
                double InBetween = getNoofDays(TariffDate, sReadingDate);

                // With Daydiff 1, the day gap is divided by 365.25/12 and rounded to a whole
                // number, so 365 days gives 11.99 and then 12. Otherwise the day count plus one is
                // divided by 30, so 59 days between gives 60/30 = 2.
                if (Daydiff == 1)
                {
                    BillMonths = Convert.ToInt32(Convert.ToDateTime(TariffDate).Subtract(Convert.ToDateTime(sReadingDate)).Days / (365.25 / 12));// MONTHS FOR FC ON SLAB WISE FOR WHOLE YEAR
                }
                else
                {
                    BillMonths = Convert.ToDouble((InBetween + 1) / 30);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Abs drops the sign, since the Daydiff 1 branch subtracts the reading date from the
            // tariff date.
            return Math.Abs(BillMonths);
        }

        //First reading date to current reading date day count
        private static double getNoofDays(string prevreadingdate, string sReadingDate)
        {
            try
            {
                // Both strings are parsed using the current culture, and an unparsable one throws
                // FormatException. Date-only values give whole days, while time parts add
                // fractions.
                DateTime TariffDate = Convert.ToDateTime(prevreadingdate);
                DateTime dtCurrentReading = Convert.ToDateTime(sReadingDate);
                TimeSpan ts = dtCurrentReading - TariffDate;

                return ts.TotalDays;
            }

            catch (Exception ex)
            {
                throw ex;
            }
        }


        //GET RECENT TARIFF DETAILS
        public static DataTable GetRecenttariffDate(int Rank)
        {
            try
            {
                // The connection is built from the pgSQLPassword app setting and the pgSqlSlave
                // name. The rank is sent as tariff_year.
                PGSqlConnection objpgSQLCon = new PGSqlConnection(Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");

                var _cmd = new NpgsqlCommand("get_tariffdate");
                _cmd.Parameters.AddWithValue("tariff_year", Rank);

                DataTable dtTemp = objpgSQLCon.FetchDataTable(_cmd);

                return dtTemp;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        // for rate change
        public DataTable GetFCCharges(int tariff_code, string TariffDate)
        {
            try
            {
                PGSqlConnection objpgSQLCon = new PGSqlConnection(Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");

                var cmd = new NpgsqlCommand("billgeneration_get_fc_details");
                cmd.Parameters.AddWithValue("tariffcode", tariff_code);
                // The date string is parsed and sent as yyyy-MM-dd text, as in the other date
                // queries below.
                cmd.Parameters.AddWithValue("tariffdate", Convert.ToDateTime(TariffDate).ToString("yyyy-MM-dd"));


                DataTable dt = objpgSQLCon.FetchDataTable(cmd);

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //GET THE RECENT TARIFF CHANGE DATE 
        public static DataTable GetRecenttariffDateByDate(string CurrentReadingDate)
        {
            try
            {
                PGSqlConnection objpgSQLCon = new PGSqlConnection(Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");

                var _cmd = new NpgsqlCommand("get_tariff_currentdate");
                // Returns the tariff change dates for a reading date. CaluclateFC reads only the
                // tariff_date column of the first row.
                _cmd.Parameters.AddWithValue("currentdate", Convert.ToDateTime(CurrentReadingDate).ToString("yyyy-MM-dd"));

                DataTable dtTemp = objpgSQLCon.FetchDataTable(_cmd);

                return dtTemp;
            }
            catch (Exception)
            {
                throw;
            }
        }

        // Load Slab Wise BM :: to be used for BM calculated on load slabs for successive months, when bill period is more than 1 month             
        public DataTable GetLoadSlab(string AccountId, string reading_date, string prev_reading_date)
        {
            try
            {
                PGSqlConnection objpgSQLCon = new PGSqlConnection(Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");


                //for normal  consumers
                var cmd = new NpgsqlCommand("sp_get_bm_months_load_tariff_change");
                // The account id is sent as text, and both dates are reparsed and sent as
                // yyyy-MM-dd.
                cmd.Parameters.AddWithValue("accid", AccountId);
                cmd.Parameters.AddWithValue("reading_date", Convert.ToDateTime(reading_date).ToString("yyyy-MM-dd"));
                cmd.Parameters.AddWithValue("prev_reading", Convert.ToDateTime(prev_reading_date).ToString("yyyy-MM-dd"));

                DataTable dt = objpgSQLCon.FetchDataTable(cmd);

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public DataTable GetLoadSlab_tem_conn(string AccountId, string reading_date, string prev_reading_date)
        {
            try
            {
                // Unlike the other queries, this connection is built from the app setting alone,
                // without the pgSqlSlave argument.
                PGSqlConnection objpgSQLCon = new PGSqlConnection(Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["pgSQLPassword"]));


                var cmd = new NpgsqlCommand("sp_get_bm_months_temp_conn");
                cmd.Parameters.AddWithValue("accid", AccountId);
                cmd.Parameters.AddWithValue("reading_date", Convert.ToDateTime(reading_date).ToString("yyyy-MM-dd"));
                cmd.Parameters.AddWithValue("prev_reading", Convert.ToDateTime(prev_reading_date).ToString("yyyy-MM-dd"));

                DataTable dt = objpgSQLCon.FetchDataTable(cmd);

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable GetLampRates(int LampType, double watt, string BillDate)
        {
            try
            {
                PGSqlConnection objpgSQLCon = new PGSqlConnection(Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");


                // The lamp type and bill date are the two parameters sent to the procedure.
                var cmd = new NpgsqlCommand("billgeneration_get_lamp_rates");
                cmd.Parameters.AddWithValue("lamp_type", Convert.ToInt32(LampType));
                cmd.Parameters.AddWithValue("billdate", Convert.ToDateTime(BillDate).ToString("yyyy-MM-dd"));

                DataTable dt = objpgSQLCon.FetchDataTable(cmd);

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public DataTable GetCableTVAmount(int NoOfPoles, int NoLineOfAmp, int NoPassOfAmp, string sReadingDate)
        {
            try
            {
                PGSqlConnection objpgSQLCon = new PGSqlConnection(Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["pgSQLPassword"]), "pgSqlSlave");


                var cmd = new NpgsqlCommand("billgeneration_fetch_cabletv_amount");
                cmd.Parameters.AddWithValue("no_of_poles", Convert.ToInt32(NoOfPoles));
                cmd.Parameters.AddWithValue("no_of_line_amp", Convert.ToInt32(NoLineOfAmp));
                cmd.Parameters.AddWithValue("no_of_pass_amp", Convert.ToInt32(NoPassOfAmp));
                // The reading date is sent as its raw string, without the yyyy-MM-dd reformatting
                // the other queries apply.
                cmd.Parameters.AddWithValue("reading_date", Convert.ToString(sReadingDate));

                DataTable dt = objpgSQLCon.FetchDataTable(cmd);

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
