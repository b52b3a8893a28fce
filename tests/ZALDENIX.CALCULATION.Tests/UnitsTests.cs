/*
 * Tests the static unit calculators: CalculateUnits for the import register and CalculateExpUnits
 * for the export register. Status "5" wraps the reading past the register's top. Status "3" and
 * some others take the reading difference, and other statuses bill the average. Client, tariff
 * category, tariff and feeder type change the result further.
 */
using Xunit;

namespace ZALDENIX.CALCULATION.Tests
{
    public class UnitsTests
    {
        // J1
        [Fact]
        public void RolloverWrapsAtTheMetersBound()
        {
            // (10000 - 9950 + 30) x meter constant 2
            double units = GetUnits.CalculateUnits(new clsGetUnits { sCurMnthMeterStatus = "5", IR = 9950, FR = 30, MeterConstant = 2 });
            // FR below IR under status "5" is a rollover: 50 + 30 = 80 register units, doubled by
            // the meter constant of 2.
            Assert.Equal(160, units, 6);
        }

        /// <summary>
        /// Status "3" takes 1250 - 1000 = 250, removes the 20 meter-test units and adds back their
        /// average of 5, giving 235. Status "2" returns AverageUnits 120 whatever the readings.
        /// Status "1" bills nothing for client 200.
        /// </summary>
        [Fact]
        public void MeterStatusesChooseTheReadingOrTheAverage()
        {
            // normal reading: (1250 - 1000) x 1, meter-test units 20 replaced by their average 5
            Assert.Equal(235, GetUnits.CalculateUnits(new clsGetUnits { sCurMnthMeterStatus = "3", IR = 1000, FR = 1250, MeterConstant = 1, Mtrtest_units = 20, Mtrtest_avg_units = 5 }), 6);
            // any other status bills the average
            Assert.Equal(120, GetUnits.CalculateUnits(new clsGetUnits { sCurMnthMeterStatus = "2", IR = 1000, FR = 1250, MeterConstant = 1, AverageUnits = 120, ClientCode = 200 }), 6);
            // client 200 bills nothing for a door-locked (1) meter
            Assert.Equal(0, GetUnits.CalculateUnits(new clsGetUnits { sCurMnthMeterStatus = "1", AverageUnits = 120, ClientCode = 200 }), 6);
            // Client 100 still bills the 120 average for status "1".
            Assert.Equal(120, GetUnits.CalculateUnits(new clsGetUnits { sCurMnthMeterStatus = "1", AverageUnits = 120, ClientCode = 100 }), 6);
        }

        /// <summary>
        /// Tariff 332, and tariff 642 for client 200, ignore the 0-999 readings and bill hours x
        /// load x LoadFactor. A load below 1 counts as 1. Tariff 642 uses 720 hours even on a rural
        /// feeder: 720 x 2 x 0.3 = 432.
        /// </summary>
        [Fact]
        public void AssessedTariffsBillLoadTimesLoadFactor()
        {
            // below 1 load: 360 hours on a rural feeder, 720 on an urban one
            Assert.Equal(108, GetUnits.CalculateUnits(new clsGetUnits { sCurMnthMeterStatus = "3", IR = 0, FR = 999, MeterConstant = 1, TariffCode = 332, FeederType = "RURAL", Load = 0.5, LoadFactor = 0.3 }), 6);
            // On the urban feeder: 720 x 1 x 0.3 = 216.
            Assert.Equal(216, GetUnits.CalculateUnits(new clsGetUnits { sCurMnthMeterStatus = "3", IR = 0, FR = 999, MeterConstant = 1, TariffCode = 332, FeederType = "URBAN", Load = 0.5, LoadFactor = 0.3 }), 6);
            // 720 x 2 x 0.3
            Assert.Equal(432, GetUnits.CalculateUnits(new clsGetUnits { sCurMnthMeterStatus = "3", IR = 0, FR = 999, MeterConstant = 1, TariffCode = 642, ClientCode = 200, FeederType = "RURAL", Load = 2, LoadFactor = 0.3 }), 6);
        }

        /// <summary>
        /// The additional units are added before the kVAh gross-up. Only client 200 HT with
        /// KW_KVAH_FLAG 2 is divided by 0.9.
        /// </summary>
        [Fact]
        public void AdditionalUnitsThenKvahGrossUpForClient200Ht()
        {
            // (880 + 20) / 0.9
            Assert.Equal(1000, GetUnits.CalculateUnits(new clsGetUnits { sCurMnthMeterStatus = "3", IR = 0, FR = 880, MeterConstant = 1, additionalUnit = 20, ClientCode = 200, KW_KVAH_FLAG = 2, TariffCategory = "HT" }), 6);
            // The LT holder gets no gross-up: 880 + 20 = 900.
            Assert.Equal(900, GetUnits.CalculateUnits(new clsGetUnits { sCurMnthMeterStatus = "3", IR = 0, FR = 880, MeterConstant = 1, additionalUnit = 20, ClientCode = 200, KW_KVAH_FLAG = 2, TariffCategory = "LT" }), 6);
        }

        // J2
        [Fact]
        public void ExportRolloverWrapsAtTheMetersBound()
        {
            // 10000 - 9950 + 30
            double units = GetExportUnits.CalculateExpUnits(new clsGetExportUnits { clientCode = 100, sCurMnthMeterStatus = "5", dExpPreviousReading = 9950, dExpPresentReading = 30, MeterConstantSecondary = 1 });
            // 80 register units times a constant of 1.
            Assert.Equal(80, units, 6);
            // client 200 HT reads the kVAh register: (1000 - 990 + 5) x 2
            units = GetExportUnits.CalculateExpUnits(new clsGetExportUnits { clientCode = 200, TariffCategory = "HT", sCurMnthMeterStatus = "5", dExpPreviousReadingKVAH = 990, dExpPresentReadingKVAh = 5, dExpPreviousReading = 9950, MeterConstantSecondary = 2 });
            // The kVAh pair wraps at 1000 here, not at 10000. dExpPreviousReading 9950 plays no
            // part: 15 x 2 = 30.
            Assert.Equal(30, units, 6);
        }

        /// <summary>
        /// Client 200 LT gives (500 - 200) x 2 = 600. Client 200 HT with status "28" uses the kVAh
        /// pair: (100 - 30) x 2 = 140. Status "2" bills AverageUnits times the constant: 45 x 2 =
        /// 90. Client 300 gets 0 even with readings.
        /// </summary>
        [Fact]
        public void ExportUnitsByClientAndStatus()
        {
            // client 200 LT: plain register difference x constant
            Assert.Equal(600, GetExportUnits.CalculateExpUnits(new clsGetExportUnits { clientCode = 200, TariffCategory = "LT", sCurMnthMeterStatus = "3", dExpPreviousReading = 200, dExpPresentReading = 500, MeterConstantSecondary = 2 }), 6);
            // client 200 HT: the kVAh register
            Assert.Equal(140, GetExportUnits.CalculateExpUnits(new clsGetExportUnits { clientCode = 200, TariffCategory = "HT", sCurMnthMeterStatus = "28", dExpPreviousReading = 200, dExpPresentReading = 500, dExpPreviousReadingKVAH = 30, dExpPresentReadingKVAh = 100, MeterConstantSecondary = 2 }), 6);
            // another status: the average
            Assert.Equal(90, GetExportUnits.CalculateExpUnits(new clsGetExportUnits { clientCode = 100, sCurMnthMeterStatus = "2", AverageUnits = 45, MeterConstantSecondary = 2 }), 6);
            // another client: none
            Assert.Equal(0, GetExportUnits.CalculateExpUnits(new clsGetExportUnits { clientCode = 300, sCurMnthMeterStatus = "3", dExpPreviousReading = 200, dExpPresentReading = 500, MeterConstantSecondary = 2 }), 6);
        }
    }
}
