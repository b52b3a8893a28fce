/*
 * Tests the rebate, rural rebate, time-of-day, transformer maintenance, CT/PT rent, surcharge and
 * surplus-generation calculations. Each helper fills a holder, hands the calculator to its own
 * method and reads the holder back. Where rates are dated, the row in force on the bill's reading
 * date wins over an older one. Amounts are compared to six decimals, so prorated values must come
 * back rounded to two.
 */
using Xunit;

namespace ZALDENIX.CALCULATION.Tests
{
    public class RateTests
    {
        public RateTests()
        {
            // The rows are deleted before the insert because the constructor runs before every
            // test. Code 6 carries a rate of 0, and its amount comes from the free-light slab
            // instead.
            Db.Exec("DELETE FROM rebate WHERE rebate_code IN (2, 3, 4, 6)");
            Db.Exec("INSERT INTO rebate (rebate_code, rebate_name, rebate_rate) VALUES (2, 'SOLAR', 0.1), (3, 'PROMPT', 0.5), (4, 'SSI', 0.05), (6, 'FREE LIGHT', 0)");
        }

        /// <summary>
        /// Every rebate call covers 2026-05-01 to 2026-06-01 and ends the rebate window on the
        /// reading date. The code, tariff, units, BM, window start, FC and EC vary.
        /// </summary>
        private static clsGetRebate Rebate(int code, int tariff, double units, double bm, string start = "2026-05-01", double fc = 0, double ec = 0)
        {
            GetRebate g = new GetRebate { objclsGetRebate = new clsGetRebate { TariffCode = tariff, Units = units, BM = bm, FC = fc, EC = ec, prevreadingdate = "2026-05-01", sReadingDate = "2026-06-01", RebateStartDate = start, RebateEndDate = "2026-06-01" } };
            return g.CalcRebate(code, g).objclsGetRebate;
        }

        // J17
        [Fact]
        public void PerUnitRebateProratedOverItsDays()
        {
            // 300 x 0.1 over the whole period
            clsGetRebate whole = Rebate(2, 212, 300, 1);
            Assert.Equal(30, whole.Rebate, 6);
            // RebateforPrint carries the same 30. The prorated case below, 300 x 0.1 x 17/31 =
            // 16.4516, is compared as 16.45, so the rebate is rounded to two decimals.
            Assert.Equal(30, whole.RebateforPrint, 6);
            Assert.Equal("SOLAR", whole.sRebateName);
            // from 2026-05-16: 16 days + 1 of 31
            Assert.Equal(16.45, Rebate(2, 212, 300, 1, start: "2026-05-16").Rebate, 6);
            // a tariff outside 211-222 gets none
            Assert.Equal(0, Rebate(2, 311, 300, 1).Rebate, 6);
        }

        [Fact]
        public void Code3IsCappedAtFiftyAMonth()
        {
            // 600 units over 3 months: 100 x 0.5 = 50 a month at most, x 3
            Assert.Equal(150, Rebate(3, 212, 600, 3).Rebate, 6);
            // Under the cap the rebate is paid as computed: 80 x 0.5 = 40 for one month.
            Assert.Equal(40, Rebate(3, 212, 80, 1).Rebate, 6);
        }

        /// <summary>
        /// Tariff 311 falls outside the range that code 2 requires, yet code 4 rebates it: 1000 x
        /// 0.05 = 50.
        /// </summary>
        [Fact]
        public void Code4RebatesFixedAndEnergyCharges()
        {
            // (200 + 800) x 0.05
            Assert.Equal(50, Rebate(4, 311, 300, 1, fc: 200, ec: 800).Rebate, 6);
        }

        [Fact]
        public void Code6FreeLightLessTheSlabChargeAbove200()
        {
            Db.Exec("DELETE FROM free_light_slab");
            // CalculateFreeLightSlab(150) reads this row as the first 100 units at 2 and the rest
            // at 3. In the rebate, only the part above 200 units a month is charged back against
            // the free FC + EC.
            Db.Exec("INSERT INTO free_light_slab VALUES (100, 2, 100, 3)");
            // up to 200 units a month: all of FC + EC
            Assert.Equal(1000, Rebate(6, 212, 150, 1, fc: 100, ec: 900).AdjforPrint, 6);
            // 250 units: 50 above 200 at the first slab's 2 = 100 off
            Assert.Equal(900, Rebate(6, 212, 250, 1, fc: 100, ec: 900).AdjforPrint, 6);
            // 100 x 2 + 50 x 3
            Assert.Equal(350, new GetRebate().CalculateFreeLightSlab(150), 6);
        }

        private static clsGetRuralRebate Rural(int connections)
        {
            // Tariff 212 with 125 units and BM 1 over 2026-05-01 to 2026-06-01. Only the
            // connection count varies.
            GetRuralRebate g = new GetRuralRebate { clsGetRuralRbt = new clsGetRuralRebate { TraiffCode = 212, BM = 1, Units = 125, PreviousReading = "2026-05-01", PresentReading = "2026-06-01", NoOfConnections = connections } };
            return g.CalculateRuralRebate(g).clsGetRuralRbt;
        }

        // J18
        [Fact]
        public void RuralRebateOfOneAndOfThreeConnections()
        {
            Db.Exec("DELETE FROM rural_rebate_rate WHERE tariff_code = 212");
            // The reading date of 2026-06-01 is after 2026-04-01, so the rate is 0.10, not 0.05.
            Db.Exec("INSERT INTO rural_rebate_rate (tariff_code, eff_from, rate) VALUES (212, '2025-04-01', 0.05), (212, '2026-04-01', 0.10)");
            // 125 units x 0.10
            clsGetRuralRebate one = Rural(1);
            Assert.Equal(12.5, one.RuralRebate, 6);
            Assert.Equal(0.10, one.RebateRate, 6);
            Assert.Equal("RURAL REBATE", one.sRuralRebateName);
            clsGetRuralRebate three = Rural(3);
            // The 125 units are not divided among the connections here. Each of the three earns
            // 125 x 0.10 = 12.5, and the total is 3 x 12.5 = 37.5.
            Assert.Equal(37.5, three.RuralRebate, 6);
            Assert.Equal(12.5, three.Single_Con_RuralRebate, 6);
            // The details text shows the single-connection amount with a minus sign, followed by
            // the count.
            Assert.Equal("Total Rural Rebate = -12.5 x 3", three.RuralRebateDetails);
        }

        private static clsGetTOD TOD(int client)
        {
            // Tariff 921 with fixed consumptions: morning 100, normal 50, on-peak 20 and off-peak
            // 10 units.
            GetTOD g = new GetTOD { objclsGetTOD = new clsGetTOD { ClientCode = client, TariffCode = 921, dTODMorningBillConsp = 100, dTODNormalBillConsp = 50, dTODOnBillConsp = 20, dTODOffBillConsp = 10 } };
            return g.CaluclateTOD(g).objclsGetTOD;
        }

        // J21
        [Fact]
        public void TimeOfDayChargesFromTheCommonOrTheTariffsRates()
        {
            Db.Exec("DELETE FROM tod_rate WHERE tariff_code IN (0, 921)");
            // The tariff 0 row is the common set. The 921 row prices every band at 2.
            Db.Exec("INSERT INTO tod_rate VALUES (0, 1, 2, 3, 4), (921, 2, 2, 2, 2)");
            // client 100, common set: 100 x 1 + 50 x 2 + 10 x 3 + 20 x 4
            clsGetTOD common = TOD(100);
            // Client 100 is priced from tariff 0's row even though tariff 921 has its own. The 921
            // row applies only to the other client below.
            Assert.Equal(310, common.TODCharges, 6);
            // The on-peak part alone is 20 x 4 = 80.
            Assert.Equal(80, common.TODONPeakAmount, 6);
            // another client, tariff 921: 180 units x 2
            Assert.Equal(360, TOD(200).TODCharges, 6);
        }

        // J22
        [Fact]
        public void TransformerMaintenanceOnLoadOrContractDemand()
        {
            Db.Exec("DELETE FROM tmc_rate");
            Db.Exec(@"INSERT INTO tmc_rate (supplyvoltage_id, type, capacity_from, capacity_to, eff_from, rate) VALUES
                (1, 1, 0, 250, '2025-04-01', 5), (1, 1, 251, 1000, '2025-04-01', 7), (2, 1, 0, 1000, '2025-04-01', 8)");
            // LT prices LoadKW, and the ContractDemandKVA of 999 has no effect. A DTC capacity of
            // 100 falls in the 0-250 row for voltage 1, type 1, at rate 5.
            GetTMC lt = new GetTMC { objclsGetTMC = new clsGetTMC { TariffCategory = "LT", LoadKW = 10, ContractDemandKVA = 999, SupplyVoltageId = 1, Type = 1, DTC_Capacity = 100, BM = 2, PreviousReadingDay = "2026-04-01", ReadingDay = "2026-06-01" } };
            lt = lt.GetTMCAmount(lt);
            // 10 kW x 5 x 2 months
            Assert.Equal(100, lt.objclsGetTMC.TMCCharges, 6);
            // 2026-04-01 to 2026-06-01 is 30 + 31 = 61 days.
            Assert.Equal(61, lt.objclsGetTMC.BillDays);
            // HT prices ContractDemandKVA 200 instead of LoadKW. Voltage 2's single row covers
            // capacity 500 at rate 8.
            GetTMC ht = new GetTMC { objclsGetTMC = new clsGetTMC { TariffCategory = "HT", LoadKW = 10, ContractDemandKVA = 200, SupplyVoltageId = 2, Type = 1, DTC_Capacity = 500, BM = 1, PreviousReadingDay = "2026-05-01", ReadingDay = "2026-06-01" } };
            // 200 kVA x 8
            Assert.Equal(1600, ht.GetTMCAmount(ht).objclsGetTMC.TMCCharges, 6);
        }

        // J23
        [Fact]
        public void CtPtRentTimesBm()
        {
            Db.Exec("DELETE FROM ctpt_rent WHERE ctpt_id = 7");
            Db.Exec("INSERT INTO ctpt_rent (ctpt_id, eff_from, rate) VALUES (7, '2025-04-01', 200), (7, '2026-04-01', 250)");
            GetCTPT g = new GetCTPT { objclsGetCTPT = new clsGetCTPT { CT_PT_ID = 7, BM = 2, PreviousReadingDay = "2026-04-01", ReadingDay = "2026-06-01" } };
            clsGetCTPT result = g.GetCTPTAmount(g).objclsGetCTPT;
            // The 2026-04-01 rate of 250 is in force on 2026-06-01, so the rent is 250 x BM 2 =
            // 500. The older rate of 200 is not used.
            Assert.Equal(500, result.CT_PT_Amount, 6);
            Assert.Equal(61, result.BillDays);
        }

        private static clsGetSurcharge Surcharge(clsGetSurcharge holder)
        {
            // The helper overwrites the tariff and voltage class on the holder it is given, so
            // every surcharge case prices tariff 901 at class 1.
            holder.TariffCode = 901;
            holder.iVoltageClass = 1;
            GetSurcharge g = new GetSurcharge { objclsGetSurcharge = holder };
            return g.CaluclateSurcharge(g).objclsGetSurcharge;
        }

        // J24
        [Fact]
        public void CrossSubsidyOnNonCaptiveEnergy()
        {
            Db.Exec("DELETE FROM cross_subsidy_rate WHERE tariff_code = 901");
            Db.Exec("DELETE FROM other_surcharge_rate WHERE tariff_code = 901");
            // Voltage class 1 selects the 1.5 row. The rate of 9 for class 2 never applies in
            // these cases.
            Db.Exec("INSERT INTO cross_subsidy_rate VALUES (901, 1, 1.5), (901, 2, 9)");
            Db.Exec("INSERT INTO other_surcharge_rate VALUES (901, 0.2, 0.3, 0.4)");
            // 1000 x 1.5; wheeling 500 captive x 0.2, regenerator 1000 x 0.3
            clsGetSurcharge result = Surcharge(new clsGetSurcharge { dNonCaptiveEnergy = 1000, dCaptiveEnergy = 500 });
            Assert.Equal(1500, result.dCrossSubsidyCharges, 6);
            Assert.Equal(100, result.dWheeledEnergyCaptiveTax, 6);
            Assert.Equal(300, result.dAdditionalChargesNonCaptiveRegenrators, 6);
            // CrossEnable 1 turns cross-subsidy off
            Assert.Equal(0, Surcharge(new clsGetSurcharge { dNonCaptiveEnergy = 1000, CrossEnable = 1 }).dCrossSubsidyCharges, 6);
            // client 100 open access: 200 x 1.5 cross-subsidy and 200 x 0.4 procurement
            clsGetSurcharge open = Surcharge(new clsGetSurcharge { ClientCode = 100, dOpenAccessConsumed = 200 });
            // Open-access consumption carries cross-subsidy at the same 1.5 used for non-captive
            // energy, and procurement at the third other-surcharge rate of 0.4.
            Assert.Equal(300, open.dCrossSubsidyCharges, 6);
            Assert.Equal(80, open.dAdditionalChargesEnergyProcuredAmount, 6);
        }

        private static double Payable(double generation, double consumption)
        {
            // Account PV-1 is read on 2026-06-01. Net generation and net consumption are the only
            // inputs that vary.
            GetPayabletoConsumer g = new GetPayabletoConsumer { objclsGetPayabletoConsumer = new clsGetPayabletoConsumer { shiddenAccountid = "PV-1", sReadingDate = "2026-06-01", dNetGeneration = generation, dNetConsumption = consumption } };
            return g.PayabletoConsumer(g).objclsGetPayabletoConsumer.dPayableforConsumer;
        }

        // J25
        [Fact]
        public void SurplusGenerationPaidAtTheAgreementRate()
        {
            Db.Exec("DELETE FROM srftp_agreement WHERE account_id = 'PV-1'");
            // The agreement row from 2025-04-01 pays 3.5 per surplus unit.
            Db.Exec("INSERT INTO srftp_agreement VALUES ('PV-1', '2025-04-01', 3.5)");
            // (500 - 300) x 3.5
            Assert.Equal(700, Payable(500, 300), 6);
            // Zero consumption yields nothing, even with 500 units generated.
            Assert.Equal(0, Payable(500, 0), 6);
            // Generation below consumption leaves no surplus, so nothing is payable.
            Assert.Equal(0, Payable(200, 300), 6);
        }
    }
}
