/*
 * Tests the energy charge against slab tables in the database. The constructor writes ec_slab rows
 * for four test tariffs under the 2025 and 2026 revisions. Each test then writes its own account
 * history with Db.Account and Db.History, so the tariff and category in effect can change within
 * the bill period, and runs CalculateEC on a holder built by Bill. The last group runs GetECTax,
 * which is given no account and only the reading date and the number of months.
 */
using System.Linq;
using Xunit;

namespace ZALDENIX.CALCULATION.Tests
{
    public class ECTests
    {
        public ECTests()
        {
            // The slab rows are keyed to revision dates, so the revisions are written first.
            Db.Revisions();
            // 501: telescopic, minimum 50 a month; 502: telescopic, revised in 2026; 503: flat bands;
            // 504: telescopic, minimum 400 on the second slab
            foreach (int tariff in new[] { 501, 502, 503, 504 })
            {
                Db.Clear("ec_slab", tariff);
            }
            // ectype 1 rows are priced telescopically and ectype 2 rows as flat bands; a tounits
            // of 99999 leaves the top slab open.
            Db.Exec(@"INSERT INTO ec_slab (tariff_code, tariff_date, sequence, ectype, fromunits, tounits, rate, minimumamnt) VALUES
                (501, '2025-04-01', 1, 1, 0, 100, 3, 50), (501, '2025-04-01', 2, 1, 101, 200, 5, NULL), (501, '2025-04-01', 3, 1, 201, 99999, 7, NULL),
                (502, '2025-04-01', 1, 1, 0, 100, 3, NULL), (502, '2025-04-01', 2, 1, 101, 99999, 5, NULL),
                (502, '2026-04-01', 1, 1, 0, 100, 4, NULL), (502, '2026-04-01', 2, 1, 101, 99999, 6, NULL),
                (503, '2025-04-01', 1, 2, 0, 50, 2, NULL), (503, '2025-04-01', 2, 2, 51, 200, 4, NULL), (503, '2025-04-01', 3, 2, 201, 99999, 6, NULL),
                (504, '2025-04-01', 1, 1, 0, 100, 3, NULL), (504, '2025-04-01', 2, 1, 101, 200, 5, 400), (504, '2025-04-01', 3, 1, 201, 99999, 7, NULL)");
        }

        /// <summary>
        /// Returns the whole GetEC, not just the holder, so tests can read the slab lines in
        /// lstECSlabDetailsTemp as well.
        /// </summary>
        private static GetEC EC(clsGetEC holder)
        {
            GetEC g = new GetEC { objclsGetEC = holder };
            return g.CalculateEC(g);
        }

        /// <summary>
        /// A read meter (status 3) for an LT client 100; the prev and reading dates set the months
        /// that are priced.
        /// </summary>
        private static clsGetEC Bill(string account, double units, string prev, string reading, double bm)
        {
            return new clsGetEC { AccountId = account, Units = units, BM = bm, sCurMnthMeterStatus = "3", ClientCode = 100, TariffCategory = "LT", PreveiousReadingDate = prev, sReadingDate = reading };
        }

        // J3
        [Fact]
        public void TwoMonthBillOnTelescopicSlabs()
        {
            // The history starts in 2020, so tariff 501 covers the whole bill.
            Db.Account("EC-1", 501);
            GetEC g = EC(Bill("EC-1", 300, "2026-05-01", "2026-07-01", 2));
            // 150 a month: 100 x 3 + 50 x 5 = 550, x 2 months
            Assert.Equal(1100, g.objclsGetEC.EC, 6);
            // Each slab line totals its slab over both months: 100 x 2 = 200 units at rate 3, and
            // 50 x 2 = 100 at rate 5.
            Assert.Equal(new[] { 200.0, 100.0 }, g.lstECSlabDetailsTemp.Select(l => l.ECUnitsSlab));
            Assert.Equal(new[] { 600.0, 500.0 }, g.lstECSlabDetailsTemp.Select(l => l.ECSlabAmount));
            Assert.Equal(new[] { 3.0, 5.0 }, g.lstECSlabDetailsTemp.Select(l => l.ECRateSlab));
            Assert.All(g.lstECSlabDetailsTemp, l => Assert.Equal("KWH", l.ECUnitofMeasure));
        }

        [Fact]
        public void BillCrossingARevisionPricesEachPeriodOnItsOwnSlabs()
        {
            Db.Account("EC-2", 502);
            // March under the 2025 slabs, April under the 2026 slabs, 150 units each
            GetEC g = EC(Bill("EC-2", 300, "2026-03-01", "2026-05-01", 2));
            // 300 + 250 + 400 + 300 = 1250.
            Assert.Equal(100 * 3 + 50 * 5 + 100 * 4 + 50 * 6, g.objclsGetEC.EC, 6);
            // Each period gets its own slab lines, in period order.
            Assert.Equal(new[] { 3.0, 5.0, 4.0, 6.0 }, g.lstECSlabDetailsTemp.Select(l => l.ECRateSlab));
        }

        [Fact]
        public void BillCrossingATariffChangePricesEachTariff()
        {
            Db.Account("EC-3", 501);
            Db.History("EC-3", "2026-06-01", 503);
            // May on 501 (150: 550), June on 503 (150 in the 51-200 band: 600)
            GetEC g = EC(Bill("EC-3", 300, "2026-05-01", "2026-07-01", 2));
            // 550 + 600 = 1150.
            Assert.Equal(1150, g.objclsGetEC.EC, 6);
            // HT in May, LT from June: the LT month's 150 units are scaled by 0.9 to 135
            Db.Account("EC-10", 501, "HT");
            Db.History("EC-10", "2026-06-01", 501, "LT");
            // 550 for the HT month, plus 100 x 3 + 35 x 5 = 475 for the LT month.
            Assert.Equal(550 + 100 * 3 + 35 * 5, EC(Bill("EC-10", 300, "2026-05-01", "2026-07-01", 2)).objclsGetEC.EC, 6);
            // MC units of 30 in May and 60 in June come off April: 300 = 100 x 3 + 100 x 5 + 100 x 7
            Db.Account("EC-12", 501);
            // These rows start the day after each month begins, so each of May and June has its
            // own MC units.
            Db.Exec("INSERT INTO account_history (account_id, eff_from, tariff, mc_units) VALUES ('EC-12', '2026-05-02', 501, 30), ('EC-12', '2026-06-02', 501, 60)");
            // 390 = 300 + 30 + 60 over three months; April's 300 costs 1500, May's 30 costs 90 and
            // June's 60 costs 180.
            Assert.Equal(1500 + 30 * 3 + 60 * 3, EC(Bill("EC-12", 390, "2026-04-01", "2026-07-01", 3)).objclsGetEC.EC, 6);
        }

        [Fact]
        public void FlatBandChargesAllUnitsAtTheBandRate()
        {
            Db.Account("EC-4", 503);
            // 150 a month falls in 51-200: 150 x 4 x 2 months
            Assert.Equal(1200, EC(Bill("EC-4", 300, "2026-05-01", "2026-07-01", 2)).objclsGetEC.EC, 6);
            // HT pays the band's full 200 units: 200 x 4 x 2
            clsGetEC ht = Bill("EC-4", 300, "2026-05-01", "2026-07-01", 2);
            // Only the category differs from the LT bill above.
            ht.TariffCategory = "HT";
            // 200 x 4 x 2 = 1600.
            Assert.Equal(1600, EC(ht).objclsGetEC.EC, 6);
        }

        [Fact]
        public void ZeroUnitsPayTheMinimum()
        {
            Db.Account("EC-5", 501);
            // minimum 50 a month, 2 months
            GetEC g = EC(Bill("EC-5", 0, "2026-05-01", "2026-07-01", 2));
            // 50 x 2 months = 100.
            Assert.Equal(100, g.objclsGetEC.EC, 6);
            // Units stays 0 even though the minimum is charged.
            Assert.Equal(0, g.objclsGetEC.Units, 6);
            // 10 a month: 30 is below the minimum, which is all that is charged
            Assert.Equal(100, EC(Bill("EC-5", 20, "2026-05-01", "2026-07-01", 2)).objclsGetEC.EC, 6);
        }

        [Fact]
        public void ConnectionsSplitTheUnitsAndMultiplyTheCharge()
        {
            Db.Account("EC-6", 501);
            clsGetEC bill = Bill("EC-6", 600, "2026-05-01", "2026-07-01", 2);
            // NoofConn 2 divides the 600 units between two connections before pricing.
            bill.NoofConn = 2;
            // 300 units per connection: 150 a month = 550 x 2 months = 1100, x 2 connections
            GetEC g = EC(bill);
            Assert.Equal(2200, g.objclsGetEC.EC, 6);
            // The description shows the per-connection charge and the connection count.
            Assert.Equal("Total EC = 1100 x 2", g.objclsGetEC.BulksupplyDetails);
        }

        [Fact]
        public void AverageStatusBillsAverageTimesMonths()
        {
            Db.Account("EC-7", 501);
            clsGetEC bill = Bill("EC-7", 999, "2026-05-01", "2026-07-01", 2);
            // Status 2 ignores Units 999 and bills AverageUnits 150 for each month: 300 units,
            // priced 550 x 2 = 1100.
            bill.sCurMnthMeterStatus = "2";
            bill.AverageUnits = 150;
            Assert.Equal(1100, EC(bill).objclsGetEC.EC, 6);
        }

        // J4
        [Fact]
        public void TwoMeterAccountIsPricedOnBothMeters()
        {
            Db.Account("EC-8", 501);
            clsGetEC bill = Bill("EC-8", 0, "2026-05-01", "2026-06-01", 1);
            // With TwoMeterFlag set, the bill's own Units of 0 is not used; the units come from
            // lstMeterDetails.
            bill.TwoMeterFlag = 1;
            bill.lstMeterDetails.Add(new clsGetEC { sCurMnthMeterStatus = "3", Units = 100 });
            // This meter has status 2, so its AverageUnits of 50 counts in place of its 999.
            bill.lstMeterDetails.Add(new clsGetEC { sCurMnthMeterStatus = "2", Units = 999, AverageUnits = 50 });
            // 100 read + 50 average = 150: 100 x 3 + 50 x 5
            Assert.Equal(550, EC(bill).objclsGetEC.EC, 6);
        }

        [Fact]
        public void GjEligibleTwoMeterAccountIsPricedOnItsMetersUnits()
        {
            Db.Account("EC-9", 503);
            // Tariff 503 prices by flat band, so the band's rate depends on which units pick the
            // band.
            clsGetEC bill = Bill("EC-9", 0, "2026-05-01", "2026-06-01", 1);
            bill.TwoMeterFlag = 1;
            bill.GJ_is_eligible = 1;
            bill.lstMeterDetails.Add(new clsGetEC { sCurMnthMeterStatus = "3", Units = 20 });
            bill.lstMeterDetails.Add(new clsGetEC { sCurMnthMeterStatus = "3", Units = 10 });
            // GJ units (0) pick the first band; the meters' 30 units are charged at its rate 2
            Assert.Equal(60, EC(bill).objclsGetEC.EC, 6);
            // Two connections: GJ 200 is 100 each, the 51-200 band; 15 units each at rate 4
            bill = Bill("EC-9", 0, "2026-05-01", "2026-06-01", 1);
            bill.TwoMeterFlag = 1;
            bill.GJ_is_eligible = 1;
            bill.GJ_Units = 200;
            bill.NoofConn = 2;
            bill.lstMeterDetails.Add(new clsGetEC { sCurMnthMeterStatus = "3", Units = 20 });
            bill.lstMeterDetails.Add(new clsGetEC { sCurMnthMeterStatus = "3", Units = 10 });
            // 30 meter units x 4 = 120.
            Assert.Equal(120, EC(bill).objclsGetEC.EC, 6);
        }

        [Fact]
        public void HtNetGenerationComesOffWhileConsumptionExceedsIt()
        {
            Db.Account("EC-11", 501, "HT");
            clsGetEC bill = Bill("EC-11", 150, "2026-05-01", "2026-06-01", 1);
            // Client 200 on HT, where net generation is set off against consumption.
            bill.ClientCode = 200;
            bill.TariffCategory = "HT";
            bill.dNetConsumption = 150;
            bill.dNetGeneration = 120;
            // The kVAh generation of 100 is subtracted, not the 120 kWh.
            bill.dNetGenerationKVAH = 100;
            // 150 - 100 kVAh = 50 units at rate 3
            Assert.Equal(150, EC(bill).objclsGetEC.EC, 6);
            // the same on a two-meter account's meter
            bill = Bill("EC-11", 0, "2026-05-01", "2026-06-01", 1);
            bill.ClientCode = 200;
            bill.TariffCategory = "HT";
            bill.dNetConsumption = 150;
            bill.dNetGeneration = 120;
            bill.dNetGenerationKVAH = 100;
            bill.TwoMeterFlag = 1;
            bill.lstMeterDetails.Add(new clsGetEC { sCurMnthMeterStatus = "3", Units = 150 });
            // The two-meter path, with 150 units on its one meter, gives the same 50 x 3.
            Assert.Equal(150, EC(bill).objclsGetEC.EC, 6);
        }

        /// <summary>
        /// Defaults to tariff 502 and uses no account; Daydiff is fixed at 1 and the reading date
        /// picks the revisions.
        /// </summary>
        private static double ECTax(double units, double bm, string reading, int tariff = 502)
        {
            GetECTax g = new GetECTax { objclsGetECTax = new clsGetECTax { TariffCode = tariff, Units = units, BM = bm, sCurMnthMeterStatus = "3", ClientCode = 100, Daydiff = 1, sReadingDate = reading } };
            return g.CalculateECTax(g).objclsGetECTax.EC;
        }

        // J5
        [Fact]
        public void TaxBaseInsideOneRevision()
        {
            // 3 months since the 2026 revision cover the 2-month bill: 150 a month, 100 x 4 + 50 x 6, x 2
            Assert.Equal(1400, ECTax(300, 2, "2026-07-01"), 6);
        }

        /// <summary>
        /// 300 units over 3 months is 100 a month, so the total is 800 + 300 = 1100.
        /// </summary>
        [Fact]
        public void TaxBaseCrossingARevisionPricesEachPartPerMonth()
        {
            // 2 months under the 2026 slabs (100 x 4), 1 under the 2025 slabs (100 x 3)
            Assert.Equal(2 * 400 + 300, ECTax(300, 3, "2026-06-01"), 6);
        }

        /// <summary>
        /// Tariff 504: the first slab is priced, then the minimum 400 replaces the second slab's
        /// 250 and no later slab is priced.
        /// </summary>
        [Fact]
        public void TaxBaseMinimumIsAddedToTheEarlierSlabsAndEndsThePricing()
        {
            // 100 x 3, then 50 x 5 = 250 is below the second slab's minimum 400
            Assert.Equal(300 + 400, ECTax(150, 1, "2026-07-01", 504), 6);
        }

        /// <summary>
        /// Tariff 501's slabs are 100 units wide, so 250 units fill two slabs and 50 spill into the
        /// third.
        /// </summary>
        [Fact]
        public void TaxBaseFillsEachSlabByItsWidth()
        {
            // 100 x 3 + 100 x 5 + 50 x 7
            Assert.Equal(1150, ECTax(250, 1, "2026-07-01", 501), 6);
        }
    }
}
