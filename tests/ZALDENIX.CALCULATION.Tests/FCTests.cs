/*
 * Tests the fixed-charge, contract-demand, lamp, cable TV, temporary-connection and excess-demand
 * calculations against slab and rate rows inserted by the constructor's SQL. Fixed charges are
 * priced slab by slab over the load, for each month of the bill. The load unit (kW, HP or kVA) and
 * the pricing style come from the slab rows. A load change inside the bill splits it into periods
 * that are priced separately. GetFC, GetContractDemand and GetEEDandEEC are each handed to their
 * own calculation method and return a filled holder and slab lines, while the lookup methods
 * return DataTables.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace ZALDENIX.CALCULATION.Tests
{
    public class FCTests
    {
        public FCTests()
        {
            Db.Revisions();
            // Each tariff's fc_slab rows inserted below end with a toload of 0, an open top slab.
            // The tests show the load above one slab's toload going to the next slab, so 8 kW on
            // 601 splits into 5 at 30 and 3 at 50.
            foreach (int tariff in new[] { 211, 212, 601, 602, 603, 604, 605, 606, 607, 701, 702 })
            {
                Db.Clear("fc_slab", tariff);
                Db.Clear("tariff_bmd", tariff);
            }
            // 601: kW slabs; 602/603: HP slabs, 603 whole HP at its band; 701: kVA;
            // three slabs: 604 kW, 605 HP, 606 whole HP at its band, 607 kW priced by HP band
            Db.Exec(@"INSERT INTO fc_slab (tariff_code, tariff_date, sequence, fromload, toload, rate, loadtype, fc_type) VALUES
                (601, '2025-04-01', 1, 0, 5, 30, 1, 1), (601, '2025-04-01', 2, 6, 0, 50, 1, 1),
                (602, '2025-04-01', 1, 0, 5, 20, 2, 1), (602, '2025-04-01', 2, 6, 0, 40, 2, 1),
                (603, '2025-04-01', 1, 0, 5, 20, 2, 2), (603, '2025-04-01', 2, 6, 0, 40, 2, 2),
                (701, '2025-04-01', 1, 0, 0, 200, 3, 1), (211, '2025-04-01', 1, 0, 5, 30, 1, 1), (211, '2025-04-01', 2, 6, 0, 50, 1, 1), (212, '2025-04-01', 1, 0, 0, 40, 1, 1),
                (604, '2025-04-01', 1, 0, 5, 30, 1, 1), (604, '2025-04-01', 2, 6, 10, 50, 1, 1), (604, '2025-04-01', 3, 11, 0, 70, 1, 1),
                (605, '2025-04-01', 1, 0, 5, 20, 2, 1), (605, '2025-04-01', 2, 6, 10, 40, 2, 1), (605, '2025-04-01', 3, 11, 0, 60, 2, 1),
                (606, '2025-04-01', 1, 0, 5, 20, 2, 2), (606, '2025-04-01', 2, 6, 10, 40, 2, 2), (606, '2025-04-01', 3, 11, 0, 60, 2, 2),
                (607, '2025-04-01', 1, 0, 5, 10, 4, 1), (607, '2025-04-01', 2, 6, 10, 20, 4, 1), (607, '2025-04-01', 3, 11, 0, 30, 4, 1)");
            // A bmd of 2 for 601 is the factor the excess-demand test multiplies by: (10 - 8) x 50
            // x 1 x 2 = 200. Tariff 702 has a bmd of 1, so ED-3's amounts are not doubled.
            Db.Exec("INSERT INTO tariff_bmd (tariff_code, eff_from, bmd, loadtype) VALUES (601, '2020-01-01', 2, 1), (702, '2020-01-01', 1, 3)");
        }

        /// <summary>
        /// ActualLoadinHP supplies the load for the HP tariffs 602, 603, 605 and 606, and picks the
        /// band for 607. The two dates set the bill's months.
        /// </summary>
        private static GetFC FC(string account, string prev, string reading, int client = 100, double hp = 0)
        {
            GetFC g = new GetFC { objclsGetFC = new clsGetFC { AccountId = account, PrevReadingDate = prev, sReadingDate = reading, ClientCode = client, TariffCategory = "LT", ActualLoadinHP = hp } };
            return g.CaluclateFC(g);
        }

        // J6
        [Fact]
        public void KwLoadOverTwoSlabs()
        {
            Db.Account("FC-1", 601, kw: 8);
            // 5 kW x 30 + 3 kW x 50 = 300 a month, 2 months
            GetFC g = FC("FC-1", "2026-05-01", "2026-07-01");
            // Each slab line holds its amount for the whole two-month bill: 5 x 30 x 2 = 300 and 3
            // x 50 x 2 = 300, for a total of 600.
            Assert.Equal(600, g.objclsGetFC.FC, 6);
            Assert.Equal(new[] { 5.0, 3.0 }, g.lstFCSlabDetailsTemp.Select(l => l.FCUnitsSlab));
            Assert.Equal(new[] { 300.0, 300.0 }, g.lstFCSlabDetailsTemp.Select(l => l.FCSlabAmount));
            // For 601, dBMDCalcRate is the first slab's rate of 30. The next test shows tariffs
            // 211 and 212 taking a different slab.
            Assert.Equal(30, g.objclsGetFC.dBMDCalcRate, 6);
            // three slabs: 5 x 30 + 5 x 50 + 2 x 70
            Db.Account("FC-1", 604, kw: 12);
            // One month, from 2026-05-01 to 2026-06-01: 150 + 250 + 140 = 540.
            Assert.Equal(540, FC("FC-1", "2026-05-01", "2026-06-01").objclsGetFC.FC, 6);
        }

        [Fact]
        public void Tariffs211And212TakeTheSecondSlabsRateForDemand()
        {
            Db.Account("FC-5", 211, kw: 8);
            // 8 kW on 211 reaches its second slab, and the rate recorded is that slab's 50, not
            // the first slab's 30.
            Assert.Equal(50, FC("FC-5", "2026-05-01", "2026-06-01").objclsGetFC.dBMDCalcRate, 6);
            // a tariff of one slab has one line: its rate
            Db.Account("FC-5", 212, kw: 3);
            Assert.Equal(40, FC("FC-5", "2026-05-01", "2026-06-01").objclsGetFC.dBMDCalcRate, 6);
        }

        [Fact]
        public void HpLoadTelescopicOrWholeAtItsBand()
        {
            Db.Account("FC-2", 602);
            // 5 HP x 20 + 2.5 HP x 40
            Assert.Equal(200, FC("FC-2", "2026-05-01", "2026-06-01", hp: 7.5).objclsGetFC.FC, 6);
            Db.Account("FC-2", 603);
            // fc_type 2: 7.5 HP x 40
            Assert.Equal(300, FC("FC-2", "2026-05-01", "2026-06-01", hp: 7.5).objclsGetFC.FC, 6);
            // three slabs: 5 x 20 + 5 x 40 + 2 x 60; fc_type 2: 8 HP x 40
            Db.Account("FC-2", 605);
            Assert.Equal(420, FC("FC-2", "2026-05-01", "2026-06-01", hp: 12).objclsGetFC.FC, 6);
            Db.Account("FC-2", 606);
            Assert.Equal(320, FC("FC-2", "2026-05-01", "2026-06-01", hp: 8).objclsGetFC.FC, 6);
        }

        [Fact]
        public void KwLoadAtTheRateOfItsHpBand()
        {
            Db.Account("FC-6", 607, kw: 6);
            // 8 HP lies in the 6-10 band: 6 kW x 20
            Assert.Equal(120, FC("FC-6", "2026-05-01", "2026-06-01", hp: 8).objclsGetFC.FC, 6);
        }

        [Fact]
        public void HtKvaLoad()
        {
            Db.Account("FC-3", 701, "HT", kva: 100);
            // Tariff 701's single slab has a toload of 0, so the whole 100 kVA lies in it: 100 x
            // 200 for one month is 20000.
            Assert.Equal(20000, FC("FC-3", "2026-05-01", "2026-06-01").objclsGetFC.FC, 6);
            // client 200 with only kW sanctioned: 45 kW / 0.9 = 50 kVA
            Db.Account("FC-3", 701, "HT", kw: 45);
            Assert.Equal(10000, FC("FC-3", "2026-05-01", "2026-06-01", client: 200).objclsGetFC.FC, 6);
        }

        [Fact]
        public void BillCrossingALoadChangePricesEachPeriod()
        {
            Db.Account("FC-4", 601, kw: 8);
            // The 12 kW entry dated 2026-06-01 splits the two-month bill at that date, so May and
            // June are priced at their own loads.
            Db.History("FC-4", "2026-06-01", 601, kw: 12);
            // May at 8 kW: 300; June at 12 kW: 5 x 30 + 7 x 50 = 500
            Assert.Equal(800, FC("FC-4", "2026-05-01", "2026-07-01").objclsGetFC.FC, 6);
        }

        // J7
        [Fact]
        public void ContractDemandChargeOnKva()
        {
            Db.Account("CD-1", 701, "HT", kva: 100);
            GetContractDemand g = new GetContractDemand { objclsGetContractDemand = new clsGetContractDemand { AccountId = "CD-1", PrevReadingDate = "2026-05-01", sReadingDate = "2026-07-01", ClientCode = 100 } };
            // CaluclateContractDemand prices the 100 kVA contract at 701's single slab over two
            // months and returns one slab line carrying the whole 40000.
            g = g.CaluclateContractDemand(g);
            // 100 kVA x 200 x 2 months
            Assert.Equal(40000, g.objclsGetContractDemand.FC, 6);
            Assert.Equal(40000, g.lstFCSlabDetailsTemp.Single().FCSlabAmount, 6);
            Assert.Equal(200, g.objclsGetContractDemand.dBMDCalcRate, 6);

            Db.Account("CD-1", 701, "HT", kw: 45);
            g = new GetContractDemand { objclsGetContractDemand = new clsGetContractDemand { AccountId = "CD-1", PrevReadingDate = "2026-05-01", sReadingDate = "2026-06-01", ClientCode = 200 } };
            // One month for client 200 at 45 kW: 45 / 0.9 = 50 kVA, and 50 x 200 = 10000. This is
            // the same kW-to-kVA step that FC applies.
            Assert.Equal(10000, g.CaluclateContractDemand(g).objclsGetContractDemand.FC, 6);
        }

        // J8
        [Fact]
        public void LampRatesInForceOnTheDate()
        {
            Db.Exec("DELETE FROM lamp_rate WHERE lamp_type = 1");
            Db.Exec("INSERT INTO lamp_rate (lamp_type, watt, eff_from, rate) VALUES (1, 40, '2025-04-01', 10), (1, 40, '2026-04-01', 12), (1, 70, '2025-04-01', 15)");
            // On 2026-05-01 the 2026-04-01 rate of 12 supersedes 10 for 40 W. The 70 W rate of 15
            // has only its 2025-04-01 row and comes back too, after the 40 W row.
            DataTable now = new GetFC().GetLampRates(1, 40, "2026-05-01");
            Assert.Equal(new[] { 12m, 15m }, now.Rows.Cast<DataRow>().Select(r => (decimal)r["rate"]));
            // On 2025-05-01 the 2026-04-01 row is not yet in force, so 40 W falls back to 10.
            DataTable before = new GetFC().GetLampRates(1, 40, "2025-05-01");
            Assert.Equal(new[] { 10m, 15m }, before.Rows.Cast<DataRow>().Select(r => (decimal)r["rate"]));
        }

        [Fact]
        public void CableTvAmountAtTheRatesInForce()
        {
            // All cabletv_rate rows are deleted, so only the two rate sets inserted next can
            // apply.
            Db.Exec("DELETE FROM cabletv_rate");
            Db.Exec("INSERT INTO cabletv_rate (eff_from, pole_rate, line_amp_rate, pass_amp_rate) VALUES ('2025-04-01', 5, 20, 10), ('2026-04-01', 6, 25, 12)");
            // 10 x 6 + 2 x 25 + 3 x 12
            Assert.Equal(146m, (decimal)new GetFC().GetCableTVAmount(10, 2, 3, "2026-05-01").Rows[0]["amount"]);
            // The 2025-04-01 set applies: 10 x 5 + 2 x 20 + 3 x 10 = 120.
            Assert.Equal(120m, (decimal)new GetFC().GetCableTVAmount(10, 2, 3, "2025-05-01").Rows[0]["amount"]);
        }

        [Fact]
        public void TemporaryConnectionPeriodsInsideTheBill()
        {
            Db.Exec("DELETE FROM temp_connection WHERE account_id = 'TC-1'");
            Db.Exec("INSERT INTO temp_connection (account_id, conn_from, conn_to, tariff, san_kw) VALUES ('TC-1', '2026-05-11', '2026-05-20', 601, 3), ('TC-1', '2026-03-01', '2026-03-31', 601, 5)");
            // The bill runs from 2026-05-01 to 2026-06-01. The March connection ends before the
            // bill starts and is left out, leaving a single row.
            DataTable dt = new GetFC().GetLoadSlab_tem_conn("TC-1", "2026-06-01", "2026-05-01");
            DataRow row = dt.Rows.Cast<DataRow>().Single();
            Assert.Equal(3m, (decimal)row["san_kw"]);
            // 2026-05-11 to 2026-05-20 counts both ends, giving 10 days. The bm value is those
            // days over a 30-day month: 10 / 30.
            Assert.Equal(10, (int)row["no_of_days"]);
            Assert.Equal(10.0 / 30, Convert.ToDouble(row["bm"]), 6);
            // The columns come back as different types: san_kw is decimal, no_of_days is int and
            // eff_to is DateOnly. bm goes through Convert because the test does not fix its type.
            Assert.Equal(new DateOnly(2026, 5, 20), (DateOnly)row["eff_to"]);
        }

        private static clsGetEEDandEEC EED(double demand, string account = "ED-1", double mcunits = 0)
        {
            // The holder fixes a one-month LT bill from 2026-05-01 with 500 units, FC rate 50, VEU
            // 10 and last EC rate 5. Only the recorded demand, the account and the MC units vary.
            GetEEDandEEC g = new GetEEDandEEC { objclsGetEEDandEEC = new clsGetEEDandEEC { AccountId = account, MCUnits = mcunits, PrevReadingDate = "2026-05-01", sReadingDate = "2026-06-01", ClientCode = 100, TariffCategory = "LT", RecordedBMD = demand, MeterConstant = 1, iUnits = 500, FCRate = 50, VEU = 10, LastECRate = 5 } };
            return g.CalcExcesEnergyAndDemand(g).objclsGetEEDandEEC;
        }

        // J15
        [Fact]
        public void ExcessDemandAboveTheSanctionedKw()
        {
            Db.Account("ED-1", 601, kw: 8);
            // (10 - 8) kW x 50 x 1 month x bmd 2; EEC = VEU 10 x 5 x 2
            clsGetEEDandEEC result = EED(10);
            Assert.Equal(200, result.EED, 6);
            Assert.Equal(100, result.EEC, 6);
            // A recorded 7 kW is under the sanctioned 8 kW, so there is no excess and EED is 0.
            Assert.Equal(0, EED(7).EED, 6);
        }

        [Fact]
        public void LoadChangeInsideTheBillAddsMcUnitsOnce()
        {
            // Periods of 14/30 and 16/30 month, both above the sanctioned load
            Db.Account("ED-2", 601, kw: 8);
            Db.History("ED-2", "2026-05-16", 601, kw: 9);
            // Both periods are above their load, yet 500 units plus MC units of 20 give 520: the
            // MC units are added once, not once per period.
            Assert.Equal(520, EED(10, "ED-2", 20).iUnits, 6);
            // HT to LT: the LT period's kVA contract is its 8 kW; 1 kVA x 50 x 14/30 + 3 kVA x 50 x 16/30
            Db.Account("ED-3", 702, "HT", 9, 10);
            Db.History("ED-3", "2026-05-16", 702, "LT", 8);
            clsGetEEDandEEC result = EED(11, "ED-3", 20);
            // Demand 11 exceeds the HT period's 10 kVA by 1 and the LT period's 8 by 3. At 702's
            // bmd of 1, the first part is 50 x 14/30 = 23.333. The six-decimal comparison with
            // 103.33 needs it rounded to 23.33 before the 80 is added.
            Assert.Equal(23.33 + 80, result.EED, 6);
            Assert.Equal(520, result.iUnits, 6);
        }
    }
}
