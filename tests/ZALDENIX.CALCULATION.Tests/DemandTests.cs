/*
 * Tests the excess-demand penalty, the HT demand charge, the scaling of units for demand above the
 * load, and the power-factor penalty. The constructor writes the rate rows these calculations read
 * into the database named in the settings file. xUnit builds a new instance for every test, so the
 * rows are cleared and written again before each one. Db.cs disables parallel test runs for the
 * assembly, which keeps tests from writing the same rows at the same time.
 */
using Xunit;

namespace ZALDENIX.CALCULATION.Tests
{
    public class DemandTests
    {
        /// <summary>
        /// Tariff revisions go in first; they are inserted with ON CONFLICT DO NOTHING, so repeated
        /// runs leave a single copy of each.
        /// </summary>
        public DemandTests()
        {
            Db.Revisions();
            foreach (int tariff in new[] { 311, 312, 401, 611, 612 })
            {
                // All three tables are cleared for each tariff before the inserts below, so a
                // rerun never doubles a rate row.
                Db.Clear("bmd_penalty_rate", tariff);
                Db.Clear("ht_demand_rate", tariff);
                Db.Clear("tariff_bmd", tariff);
            }
            // Tariff 311 charges 100 per kW of excess; tariff 312 charges 80 per HP.
            Db.Exec("INSERT INTO bmd_penalty_rate (tariff_code, rate, per_hp) VALUES (311, 100, false), (312, 80, true)");
            Db.Exec("INSERT INTO ht_demand_rate (tariff_code, rate) VALUES (401, 350)");
            // Tariff 611 has loadtype 1, which the VEU tests treat as kW; tariff 612 has loadtype
            // 3, which they treat as kVA.
            Db.Exec("INSERT INTO tariff_bmd (tariff_code, eff_from, bmd, loadtype) VALUES (611, '2020-01-01', 1, 1), (612, '2020-01-01', 1, 3)");
        }

        /// <summary>
        /// Sanctioned load 5 kW, BM 2 and 100 units. The DBT flag is on by default; the trivector
        /// flag and connected load are off unless a test sets them.
        /// </summary>
        private static clsGetBmd Bmd(int tariff, double demand, int dbt = 1, int trivector = 0, double connected = 0)
        {
            GetBmd g = new GetBmd { objclsGetBmd = new clsGetBmd { TariffCode = tariff, ClientCode = 100, Loadkw = 5, RecordedBMD = demand, MeterConstant = 1, BM = 2, iUnits = 100, bi_dbtflg = dbt, TrivectorMeter = trivector, connected_load = connected } };
            return g.CalcBmd(g).objclsGetBmd;
        }

        // J12
        [Fact]
        public void ExcessDemandPenaltyPerKwOrPerHp()
        {
            // 7 kW recorded over 5 sanctioned: 2 kW x 100 x BM 2
            clsGetBmd kw = Bmd(311, 7);
            Assert.Equal(400, kw.BMDPenality, 6);
            // RecordedBMD is overwritten with the penalty amount, 400, not the recorded demand.
            Assert.Equal(400, kw.RecordedBMD, 6);
            // Load holds the excess itself: 7 - 5 = 2 kW.
            Assert.Equal(2, kw.Load, 6);
            // in HP, to the quarter: 9.5 recorded over 6.75 sanctioned = 2.75 HP x 80 x 2
            clsGetBmd hp = Bmd(312, 7);
            Assert.Equal(2.75, hp.LoadinHP, 6);
            // 2.75 HP x 80 x BM 2 = 440.
            Assert.Equal(440, hp.BMDPenality, 6);
        }

        [Fact]
        public void DemandWithinTheLoadClearsRecordedBmd()
        {
            // A demand of 4 kW is within the 5 kW load.
            clsGetBmd result = Bmd(311, 4);
            Assert.Equal(0, result.RecordedBMD, 6);
            Assert.Equal(0, result.BMDPenality, 6);
            // without the DBT flag only a trivector meter counts, here on its connected 8 kW
            Assert.Equal(0, Bmd(311, 7, dbt: 0).BMDPenality, 6);
            // Connected 8 kW over the 5 kW load gives 3 kW x 100 x 2 = 600.
            Assert.Equal(600, Bmd(311, 7, dbt: 0, trivector: 1, connected: 8).BMDPenality, 6);
        }

        private static double BmdHT(int client)
        {
            // Contract demand is 100.1 kVA for one month on tariff 401, which is seeded at 350.
            GetBmdHT g = new GetBmdHT { objclsGetBmdHT = new clsGetBmdHT { TariffCode = 401, ClientCode = client, dContractMDKVA = 100.1, BM = 1 } };
            return g.CalcBmdHT(g).objclsGetBmdHT.BMDPenality;
        }

        // J13
        [Fact]
        public void HtDemandChargeOnTheContractDemand()
        {
            // client 100 bills 100.1 kVA to the quarter, 100 x 350; client 200 the exact 100.1 x 350
            Assert.Equal(35000, BmdHT(100), 6);
            // For client 200, 100.1 x 350 = 35035.
            Assert.Equal(35035, BmdHT(200), 6);
        }

        private static clsGetVEU VEU(int tariff, double demand)
        {
            // Load 50 kW, contract demand 80 kVA and 1000 units; the test sets only the tariff and
            // the recorded demand.
            GetVEU g = new GetVEU { objclsGetVEU = new clsGetVEU { TariffCode = tariff, ClientCode = 100, Loadkw = 50, dContractDemandKVA = 80, RecordedBMD = demand, MeterConstant = 1, iUnits = 1000, sReadingDate = "2026-06-01" } };
            return g.CalcVEU(g).objclsGetVEU;
        }

        // J14
        [Fact]
        public void UnitsScaleDownForDemandAboveTheLoad()
        {
            // kW: 1000 x (1 - 50 / 100)
            clsGetVEU kw = VEU(611, 100);
            Assert.Equal(500, kw.VEU, 6);
            // iUnits is reduced by VEU: 1000 - 500.
            Assert.Equal(500, kw.iUnits, 6);
            // kVA: 1000 x (1 - 80 / 100)
            clsGetVEU kva = VEU(612, 100);
            Assert.Equal(200, kva.VEU, 6);
            // Here VEU is 200, so iUnits becomes 1000 - 200 = 800.
            Assert.Equal(800, kva.iUnits, 6);
        }

        [Fact]
        public void DemandWithinTheLoadLeavesUnits()
        {
            // A recorded 40 is under the 50 kW load.
            clsGetVEU result = VEU(611, 40);
            Assert.Equal(0, result.VEU, 6);
            Assert.Equal(1000, result.iUnits, 6);
        }

        /// <summary>
        /// Sets the reading date and 1000 units on the caller's holder, then returns
        /// CalcRecordedPF's value directly, not a field of the holder.
        /// </summary>
        private static double PF(clsGetPFPenality holder)
        {
            holder.sReadingDate = "2026-06-01";
            holder.iUnits = 1000;
            return new GetPFPenality().CalcRecordedPF(new GetPFPenality { objclsGetPFPenality = holder });
        }

        // J16
        [Fact]
        public void HtPowerFactorBelowNinety()
        {
            // (0.90 - 0.80) x 3 x 1000 units
            Assert.Equal(300, PF(new clsGetPFPenality { TariffCategory = "HT", ClientCode = 100, TrivectorMeter = 1, RecordedPF = 0.80, DateOfService = new System.DateTime(2020, 1, 1) }), 6);
            // the average PF stands in for a missing reading
            Assert.Equal(300, PF(new clsGetPFPenality { TariffCategory = "HT", ClientCode = 100, AveragePF = 0.80, DateOfService = new System.DateTime(2020, 1, 1) }), 6);
            // a service under three months old pays none
            Assert.Equal(0, PF(new clsGetPFPenality { TariffCategory = "HT", ClientCode = 100, TrivectorMeter = 1, RecordedPF = 0.80, DateOfService = new System.DateTime(2026, 4, 1) }), 6);
        }

        /// <summary>
        /// LT penalty: the shortfall below 0.85 times 2 times the units, capped at 30% of the
        /// units, and only above tariff 299.
        /// </summary>
        [Fact]
        public void LtPowerFactorBelowEightyFiveCappedAtThirtyPercent()
        {
            // (0.85 - 0.80) x 2 x 1000
            Assert.Equal(100, PF(new clsGetPFPenality { TariffCategory = "LT", ClientCode = 100, TariffCode = 311, TrivectorMeter = 1, RecordedPF = 0.80 }), 6);
            // (0.85 - 0.50) x 2 x 1000 = 700, capped at 30% of 1000
            Assert.Equal(300, PF(new clsGetPFPenality { TariffCategory = "LT", ClientCode = 100, TariffCode = 311, TrivectorMeter = 1, RecordedPF = 0.50 }), 6);
            // tariffs up to 299 pay none
            Assert.Equal(0, PF(new clsGetPFPenality { TariffCategory = "LT", ClientCode = 100, TariffCode = 212, TrivectorMeter = 1, RecordedPF = 0.50 }), 6);
        }

        /// <summary>
        /// Client 200 is charged on the kW load rather than the units. At PF 0.50 the floor of 0.70
        /// applies: (0.90 - 0.70) x 100 x 10 x 2.5 = 500.
        /// </summary>
        [Fact]
        public void OtherClientsPayOnTheKwLoad()
        {
            // (0.90 - 0.85) x 100 x 10 kW x 2.5
            Assert.Equal(125, PF(new clsGetPFPenality { ClientCode = 200, TariffCode = 611, Loadkw = 10, RecordedPF = 0.85 }), 6);
            // PF below 0.70 counts as 0.70
            Assert.Equal(500, PF(new clsGetPFPenality { ClientCode = 200, TariffCode = 611, Loadkw = 10, RecordedPF = 0.50 }), 6);
            // a kVA tariff pays none
            Assert.Equal(0, PF(new clsGetPFPenality { ClientCode = 200, TariffCode = 612, Loadkw = 10, RecordedPF = 0.50 }), 6);
        }
    }
}
