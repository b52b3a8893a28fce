/*
 * Tests two FAC calculators. GetFAC spreads a bill's units evenly over its months and prices each
 * month at the rate of the FAC period it falls in. GetFACMEPDCL prices the account's recorded
 * consumption readings instead. Each test fills a holder, hands the calculator to its own
 * CaluclateFAC and reads back the total, the per-rate detail lines and the connection text. The
 * constructor resets the two periods and the tariff 801 rates before every test.
 */
using System.Linq;
using Xunit;

namespace ZALDENIX.CALCULATION.Tests
{
    public class FACTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every one. ON CONFLICT DO
        /// NOTHING skips period rows that would break a unique constraint, so a repeat run doesn't
        /// fail. The tariff 801 rates are deleted before the insert, so exactly two remain.
        /// </summary>
        public FACTests()
        {
            // FAC periods: rank 0 starts 2026-04-01, rank 1 2026-01-01
            Db.Exec("INSERT INTO fac_period VALUES ('2026-01-01'), ('2026-04-01') ON CONFLICT DO NOTHING");
            Db.Exec("DELETE FROM fac_rate WHERE tariff_code = 801");
            Db.Exec("INSERT INTO fac_rate (fac_from_date, tariff_code, rate) VALUES ('2026-01-01', 801, 0.20), ('2026-04-01', 801, 0.25)");
        }

        /// <summary>
        /// Every call bills a reading of 2026-06-01 with meter status "3", meter constant 1 and
        /// client 100. Only the units, BM, previous reading date and connection count vary.
        /// </summary>
        private static GetFAC FAC(double units, double bm, string prev, int conn = 0)
        {
            GetFAC g = new GetFAC { objclsGetFAC = new clsGetFAC { TariffCode = 801, Units = units, BM = bm, MeterConstant = 1, sCurMnthMeterStatus = "3", sReadingDate = "2026-06-01", prevreadingdate = prev, NoofConn = conn, ClientCode = 100 } };
            return g.CaluclateFAC(g);
        }

        // J10
        [Fact]
        public void BillInsideOneFacPeriod()
        {
            GetFAC g = FAC(300, 1, "2026-05-01");
            // 300 units x 0.25
            Assert.Equal(75, g.objclsGetFAC.FAC, 6);
            // Both bill months lie in the 2026-04-01 period, so one detail line carries all 300
            // units.
            Assert.Equal(300, g.lstFACDetails.Single().dFACUnits, 6);
        }

        [Fact]
        public void ThreeMonthBillCrossingTwoFacPeriods()
        {
            // From 2026-03-01 to 2026-06-01 with BM 3, the 300 units split into 100 per month, so
            // the total is 50 + 20 = 70.
            GetFAC g = FAC(300, 3, "2026-03-01");
            // 100 a month: April and May at 0.25, March at 0.20
            Assert.Equal(2 * 100 * 0.25 + 100 * 0.20, g.objclsGetFAC.FAC, 6);
            // Detail lines come newest period first. April and May merge into one line of 200
            // units at 0.25, ahead of March's 100 units at 0.20.
            Assert.Equal(new[] { 0.25, 0.20 }, g.lstFACDetails.Select(d => d.dFACRate));
            Assert.Equal(new[] { 200.0, 100.0 }, g.lstFACDetails.Select(d => d.dFACUnits));
        }

        [Fact]
        public void GroupConnectionsMultiplyThePerConnectionFac()
        {
            // The units are divided by the connections before pricing: 600 / 2 = 300, and 300 x
            // 0.25 = 75 per connection.
            clsGetFAC result = FAC(600, 1, "2026-05-01", conn: 2).objclsGetFAC;
            // 300 units per connection x 0.25 = 75, x 2
            Assert.Equal(150, result.FAC, 6);
            // FACDetails records the per-connection amount and the count, not the total.
            Assert.Equal("Total FAC = 75 x 2", result.FACDetails);
        }

        private static void Consumption()
        {
            Db.Exec("DELETE FROM account_consumption WHERE account_id = 'FM-1'");
            // Readings after 2026-04-01 up to 2026-06-01 are May's 200 and June's 300. Counted
            // from 2026-01-01, all four rows add up to 750.
            Db.Exec("INSERT INTO account_consumption (account_id, reading_date, units) VALUES ('FM-1', '2026-03-01', 150), ('FM-1', '2026-04-01', 100), ('FM-1', '2026-05-01', 200), ('FM-1', '2026-06-01', 300)");
        }

        private static clsGetFACMEPDCL Holder(int conn)
        {
            // The holder covers 2026-04-01 to 2026-06-01 for tariff 801 with meter status "3".
            // NoofConn is the only field the tests change.
            return new clsGetFACMEPDCL { accountID = "FM-1", TariffCode = 801, sReadingDate = "2026-06-01", prevreadingdate = "2026-04-01", sCurMnthMeterStatus = "3", BM = 2, Units = 500, NoofConn = conn };
        }

        // J11
        [Fact]
        public void FacOnTheAccountsRecordedConsumption()
        {
            Consumption();
            GetFACMEPDCL g = new GetFACMEPDCL { objclsGetFACMEPDCL = Holder(0) };
            g = g.CaluclateFAC(g);
            // readings of May and June: (200 + 300) x 0.25
            Assert.Equal(125, g.objclsGetFACMEPDCL.FAC, 6);
            // Both readings fall in one FAC period, so a single detail line carries the 500 units.
            Assert.Equal(500, g.lstFACDetails.Single().dFACUnits, 6);
            Assert.Equal(0.25, g.lstFACDetails.Single().dFACRate, 6);
        }

        [Fact]
        public void FacOfTwoConnectionsIsTheAmountTimesTwo()
        {
            Consumption();
            GetFACMEPDCL g = new GetFACMEPDCL { objclsGetFACMEPDCL = Holder(2) };
            clsGetFACMEPDCL result = g.CaluclateFAC(g).objclsGetFACMEPDCL;
            // Unlike GetFAC, the 500 units are not split by connection here. The one-connection
            // amount of 125 is doubled to 250.
            Assert.Equal(250, result.FAC, 6);
            Assert.Equal("Total FAC = 125 x 2", result.FACDetails);
        }

        [Fact]
        public void FacChargeOfThePeriodFromItsStart()
        {
            Consumption();
            clsGetFACMEPDCL holder = Holder(0);
            // readings from 2026-01-01 to 2026-06-01: 750 units at that period's 0.20
            Assert.Equal(150, new GetFACMEPDCL().GetFACCharge("2026-01-01", holder), 6);
            // GetFACCharge also wrote the units and rate it used into the holder passed to it: 150
            // + 100 + 200 + 300 = 750 units at the 2026-01-01 period's 0.20.
            Assert.Equal(750, holder.dFACUnits, 6);
            Assert.Equal(0.20, holder.dFACRate, 6);
        }
    }
}
