/*
 * Tests CalcTax, which chooses a tax base from EC, EC plus the TOD amounts, wheeled or open-access
 * EC, or solar roof-top EC. It applies the tariff's tariff_tax rate and recodes tariff 110 by its
 * monthly units. The file also tests the monthly TDS declaration lookup of TDSAmount.
 */
using Xunit;

namespace ZALDENIX.CALCULATION.Tests
{
    public class TaxTests
    {
        public TaxTests()
        {
            // Only tariffs 212 and 921 get rate rows, so tariffs 110 and 777 have none.
            Db.Exec("DELETE FROM tariff_tax WHERE tariff_code IN (212, 921)");
            Db.Exec("INSERT INTO tariff_tax (tariff_code, tax) VALUES (212, 0.05), (921, 0.09)");
        }

        /// <summary>
        /// CalcTax returns the holder with TariffCode, TaxRate, Tax and ECTOD filled in, as the
        /// tests read them.
        /// </summary>
        private static clsGetTax Tax(clsGetTax holder)
        {
            GetTax g = new GetTax { objclsGetTax = holder };
            return g.CalcTax(g).objclsGetTax;
        }

        // J20
        [Fact]
        public void Tariff110AboveFortyUnitsIsTaxedAs212()
        {
            // 90 units over 2 months = 45 a month: tariff 212 at 0.05 on EC 1234.5 = 61.725
            clsGetTax result = Tax(new clsGetTax { TariffCode = 110, Units = 90, BM = 2, EC = 1234.5 });
            // At 45 units a month, above 40, CalcTax rewrites TariffCode on the holder itself to
            // 212.
            Assert.Equal(212, result.TariffCode);
            Assert.Equal(0.05, result.TaxRate, 6);
            // 61.725 is compared as 61.73, so the tax is rounded to two decimals.
            Assert.Equal(61.73, result.Tax, 6);
        }

        /// <summary>
        /// At 30 units a month, tariff 110 is not recoded and has no rate row. TaxExcept 1 gives 0
        /// even though 921 is taxed at 0.09.
        /// </summary>
        [Fact]
        public void TaxBaseByBranch()
        {
            // 30 units a month keeps tariff 110, which is not taxed
            Assert.Equal(0, Tax(new clsGetTax { TariffCode = 110, Units = 60, BM = 2, EC = 1000 }).Tax, 6);
            // exempt
            Assert.Equal(0, Tax(new clsGetTax { TariffCode = 921, TaxExcept = 1, EC = 1000 }).Tax, 6);
            // TOD: (1000 + 200 + 100) x 0.05
            clsGetTax tod = Tax(new clsGetTax { TariffCode = 212, TODFlag = 1, EC = 1000, TODONPeakAmount = 200, TODOffPeakAmount = 100 });
            Assert.Equal(65, tod.Tax, 6);
            // ECTOD is the base the tax is taken on: 1000 + 200 + 100 = 1300.
            Assert.Equal(1300, tod.ECTOD, 6);
            // wheeled / open-access EC replaces the base: 500 x 0.09
            Assert.Equal(45, Tax(new clsGetTax { TariffCode = 921, EC = 1000, dECTaxWheeledOAConsum = 500 }).Tax, 6);
            // solar roof-top EC replaces it, unless secondary net consumption sends it back to EC
            Assert.Equal(27, Tax(new clsGetTax { TariffCode = 921, EC = 1000, dECTaxSRFTP = 300 }).Tax, 6);
            // With dNetConsumptionSecondary of 5 the base is EC again, 1000 x 0.09 = 90, against
            // 300 x 0.09 = 27 without it.
            Assert.Equal(90, Tax(new clsGetTax { TariffCode = 921, EC = 1000, dECTaxSRFTP = 300, dNetConsumptionSecondary = 5 }).Tax, 6);
            // no rate row for the tariff: no tax
            Assert.Equal(0, Tax(new clsGetTax { TariffCode = 777, EC = 1000 }).Tax, 6);
        }

        // J26
        [Fact]
        public void TdsDeclarationOfTheMonth()
        {
            Db.Exec("DELETE FROM tds_declaration WHERE account_id = 'TDS-1'");
            Db.Exec("INSERT INTO tds_declaration (account_id, td_month, td_amount, tdsr_actual_tds, tds_arrears, onboard_consumerid) VALUES ('TDS-1', '2026-11-01', 500, 480, 20, true)");

            // 2026-11-15 falls in the declared month of 2026-11, so the row is found.
            TDSAmount tds = new TDSAmount().GetTDSAmount("TDS-1", "2026-11-15");
            Assert.True(tds.isTDS);
            Assert.Equal(500, tds.tdsDeclaredAmount, 6);
            Assert.Equal(480, tds.tdsActualAmount, 6);
            // The difference is declared minus actual: 500 - 480 = 20.
            Assert.Equal(20, tds.tdsDiffAmount, 6);
            Assert.Equal(20, tds.ArrearTDS, 6);
            // tdsMonth holds the year and month of the declaration in yyyy-MM form.
            Assert.Equal("2026-11", tds.tdsMonth);
            // tdsTransId is only checked to be positive; the test does not fix its value.
            Assert.True(tds.tdsTransId > 0);

            // December has no declaration row, so isTDS is false and the amounts stay 0.
            TDSAmount none = new TDSAmount().GetTDSAmount("TDS-1", "2026-12-15");
            Assert.False(none.isTDS);
            Assert.Equal(0, none.tdsDeclaredAmount, 6);
        }
    }
}
