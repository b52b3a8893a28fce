/*
 * Tests electricity duty on the same pattern as the energy charge: the constructor writes ed_slab
 * rows, each test writes its account history, and CalculateElectricityDuty runs on a holder from
 * Bill. They cover telescopic and flat-band duty, a minimum, MC units, a revision crossed within a
 * bill, two-meter accounts and group connections.
 */
using System.Linq;
using Xunit;

namespace ZALDENIX.CALCULATION.Tests
{
    public class EDTests
    {
        public EDTests()
        {
            // Tariff revisions go in first, since the slab rows are keyed to revision dates.
            Db.Revisions();
            foreach (int tariff in new[] { 501, 502, 503, 504 })
            {
                // The ed_slab rows for the four test tariffs are cleared first, so reruns do not
                // stack duplicate rows.
                Db.Clear("ed_slab", tariff);
            }
            // 501: telescopic; 502: telescopic, revised in 2026; 503: flat bands; 504: telescopic, minimum 30
            Db.Exec(@"INSERT INTO ed_slab (tariff_code, tariff_date, sequence, edtype, fromunits, tounits, rate) VALUES
                (501, '2025-04-01', 1, 1, 0, 100, 0.5), (501, '2025-04-01', 2, 1, 101, 99999, 1),
                (502, '2025-04-01', 1, 1, 0, 100, 0.5), (502, '2025-04-01', 2, 1, 101, 99999, 1),
                (502, '2026-04-01', 1, 1, 0, 100, 0.6), (502, '2026-04-01', 2, 1, 101, 99999, 1.2),
                (503, '2025-04-01', 1, 2, 0, 50, 0.2), (503, '2025-04-01', 2, 2, 51, 200, 0.4), (503, '2025-04-01', 3, 2, 201, 99999, 0.6)");
            // The first insert names no minimumamnt column, so tariff 504's minimum goes in its
            // own statement.
            Db.Exec(@"INSERT INTO ed_slab (tariff_code, tariff_date, sequence, edtype, fromunits, tounits, rate, minimumamnt) VALUES
                (504, '2025-04-01', 1, 1, 0, 100, 0.5, 30), (504, '2025-04-01', 2, 1, 101, 99999, 1, NULL)");
        }

        /// <summary>
        /// Returns the whole GetElectricityDuty, so tests can read lstEDSlabDetailsTemp too.
        /// </summary>
        private static GetElectricityDuty ED(clsGetElectricityDuty holder)
        {
            GetElectricityDuty g = new GetElectricityDuty { objclsGetED = holder };
            return g.CalculateElectricityDuty(g);
        }

        /// <summary>
        /// A read meter (status 3) for an LT client 100, priced over the months between the two
        /// dates.
        /// </summary>
        private static clsGetElectricityDuty Bill(string account, double units, string prev, string reading, double bm)
        {
            return new clsGetElectricityDuty { AccountId = account, Units = units, BM = bm, sCurMnthMeterStatus = "3", ClientCode = 100, TariffCategory = "LT", PreveiousReadingDate = prev, sReadingDate = reading };
        }

        // J9
        [Fact]
        public void DutyOnTelescopicSlabsOverTwoMonths()
        {
            Db.Account("ED-1", 501);
            GetElectricityDuty g = ED(Bill("ED-1", 300, "2026-05-01", "2026-07-01", 2));
            // 150 a month: 100 x 0.5 + 50 x 1 = 100, x 2 months
            Assert.Equal(200, g.objclsGetED.ElectricityDuty, 6);
            // Units is still the full 300 after pricing.
            Assert.Equal(300, g.objclsGetED.Units, 6);
            // 200 x 0.5 = 100 and 100 x 1 = 100.
            Assert.Equal(new[] { 100.0, 100.0 }, g.lstEDSlabDetailsTemp.Select(l => l.EDSlabAmount));
            Assert.Equal(new[] { 200.0, 100.0 }, g.lstEDSlabDetailsTemp.Select(l => l.EDUnitsSlab));
        }

        [Fact]
        public void TelescopicMinimumIsTheWholeDuty()
        {
            // Tariff 504 has a minimum of 30 on its first slab.
            Db.Account("ED-6", 504);
            // 20 units: 20 x 0.5 = 10 is below the minimum 30
            Assert.Equal(30, ED(Bill("ED-6", 20, "2026-05-01", "2026-06-01", 1)).objclsGetED.ElectricityDuty, 6);
        }

        [Fact]
        public void McUnitsOfEveryPeriodComeOffTheOtherPeriods()
        {
            Db.Account("ED-7", 501);
            // Each row starts the day after its month begins, giving May 30 and June 60 MC units.
            Db.Exec("INSERT INTO account_history (account_id, eff_from, tariff, mc_units) VALUES ('ED-7', '2026-05-02', 501, 30), ('ED-7', '2026-06-02', 501, 60)");
            // April: 390 - 30 - 60 = 300: 100 x 0.5 + 200 x 1; May 30 x 0.5; June 60 x 0.5
            Assert.Equal(250 + 15 + 30, ED(Bill("ED-7", 390, "2026-04-01", "2026-07-01", 3)).objclsGetED.ElectricityDuty, 6);
        }

        [Fact]
        public void FlatBandDuty()
        {
            // Tariff 503 is flat-band: every unit is charged at the rate of the band the monthly
            // units fall in.
            Db.Account("ED-2", 503);
            // 150 a month in the 51-200 band: 150 x 0.4 x 2 months
            Assert.Equal(120, ED(Bill("ED-2", 300, "2026-05-01", "2026-07-01", 2)).objclsGetED.ElectricityDuty, 6);
        }

        [Fact]
        public void BillCrossingARevisionPricesEachPeriod()
        {
            // 100 + 120 = 220.
            Db.Account("ED-3", 502);
            // March: 100 x 0.5 + 50 x 1 = 100; April: 100 x 0.6 + 50 x 1.2 = 120
            Assert.Equal(220, ED(Bill("ED-3", 300, "2026-03-01", "2026-05-01", 2)).objclsGetED.ElectricityDuty, 6);
        }

        [Fact]
        public void TwoMeterDutyOnBothMeters()
        {
            Db.Account("ED-4", 501);
            clsGetElectricityDuty bill = Bill("ED-4", 0, "2026-05-01", "2026-06-01", 1);
            // The bill's own Units of 0 is not used; the two meters' 100 + 50 are priced together.
            bill.TwoMeterFlag = 1;
            bill.lstMeterDetails.Add(new clsGetEC { sCurMnthMeterStatus = "3", Units = 100 });
            bill.lstMeterDetails.Add(new clsGetEC { sCurMnthMeterStatus = "3", Units = 50 });
            // 150 units: 100 x 0.5 + 50 x 1
            Assert.Equal(100, ED(bill).objclsGetED.ElectricityDuty, 6);
        }

        [Fact]
        public void GroupConnectionsSplitUnitsAndMultiplyDuty()
        {
            Db.Account("ED-5", 501);
            clsGetElectricityDuty bill = Bill("ED-5", 600, "2026-05-01", "2026-07-01", 2);
            // NoofConn 2 splits the 600 units between the connections before pricing.
            bill.NoofConn = 2;
            // 300 per connection: 200 as above, x 2 connections
            clsGetElectricityDuty result = ED(bill).objclsGetED;
            // 200 per connection x 2 = 400.
            Assert.Equal(400, result.ElectricityDuty, 6);
            // The description shows the per-connection duty and the connection count.
            Assert.Equal("Total ElectricityDuty = 200 x 2", result.BulksupplyDetails);
        }
    }
}
