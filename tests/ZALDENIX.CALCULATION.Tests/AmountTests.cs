/*
 * Tests the GOK subsidy, door-lock adjustment, credit amount and net amount calculations, which
 * use no database here. Each group has a helper that fills an input holder with fixed amounts,
 * varies only the inputs its tests are about, runs the calculation and returns the holder with its
 * results. The asserts then check the derived fields to six decimal places.
 */
using Xunit;

namespace ZALDENIX.CALCULATION.Tests
{
    public class AmountTests
    {
        /// <summary>
        /// Fixes EC 100, FAC 5, Rebate 3, GOKforPrint 10 and MCUnits 10, so any subsidy that is
        /// paid comes to 100 + 5 - 3 = 102.
        /// </summary>
        private static clsGetGOKSubsidy Gok(int tariff, int client, double units, double bm, int gj = 0)
        {
            GetGOKSubsidy g = new GetGOKSubsidy { objclsGetGOKSubsidy = new clsGetGOKSubsidy { TariffCode = tariff, ClientCode = client, Units = units, MCUnits = 10, BM = bm, GJ_is_eligible = gj, EC = 100, FAC = 5, Rebate = 3, GOKforPrint = 10 } };
            return g.CalculateGOKSubsidy(g).objclsGetGOKSubsidy;
        }

        // J19
        [Fact]
        public void GokSubsidyIsEcPlusFacLessRebate()
        {
            clsGetGOKSubsidy result = Gok(412, 100, 500, 1);
            Assert.Equal(102, result.GOKAmnt, 6);
            // GOKforPrint ends as its starting 10 plus the 102 subsidy.
            Assert.Equal(112, result.GOKforPrint, 6);
        }

        [Fact]
        public void GokSubsidyByTariffAndConsumption()
        {
            // tariff 110, client 100: (70 + 10) / 2 = 40 units a month is subsidised, 45 is not
            Assert.Equal(102, Gok(110, 100, 70, 2).GOKAmnt, 6);
            // With 80 units over BM 2, the monthly figure is (80 + 10) / 2 = 45, so no subsidy is
            // paid.
            Assert.Equal(0, Gok(110, 100, 80, 2).GOKAmnt, 6);
            // The same consumption that earns 102 above earns nothing once GJ_is_eligible is set.
            Assert.Equal(0, Gok(110, 100, 70, 2, gj: 1).GOKAmnt, 6);
            // Tariff 410 for client 200 is subsidised even at 500 units.
            Assert.Equal(102, Gok(410, 200, 500, 1).GOKAmnt, 6);
            // Tariff 212 gets no subsidy, even at 10 units.
            Assert.Equal(0, Gok(212, 100, 10, 1).GOKAmnt, 6);
        }

        /// <summary>
        /// DLAmount is fixed at 100; only the meter status and the original adjustment vary.
        /// </summary>
        private static clsGetDLAdjustments DL(string status, double original)
        {
            GetDLAdjustments g = new GetDLAdjustments { objclsGetDLAdj = new clsGetDLAdjustments { sCurMnthMeterStatus = status, DLAmount = 100, OriginalDLAdjustment = original } };
            return g.CalcDLAdjustment(g).objclsGetDLAdj;
        }

        // J27
        [Fact]
        public void DoorLockAdjustmentOnReadStatuses()
        {
            // Status 3 with an original adjustment takes that original value of 150.
            Assert.Equal(150, DL("3", 150).DLAdjustment, 6);
            // Status 36 with an original of 0 falls back to DLAmount, 100.
            Assert.Equal(100, DL("36", 0).DLAdjustment, 6);
            // Status 1 gives no adjustment, even when an original adjustment is set.
            Assert.Equal(0, DL("1", 150).DLAdjustment, 6);
        }

        /// <summary>
        /// The own charges FinalFC, EC, FAC and Tax add up to 30, against 100 of CCB credit, 50 of
        /// creditor rebate and 20 of door-lock adjustment.
        /// </summary>
        private static clsGetCreditAmount Credit(int tariff)
        {
            GetCreditAmount g = new GetCreditAmount { objclsGetCreditAmount = new clsGetCreditAmount { TariffCode = tariff, FinalFC = 10, EC = 15, FAC = 3, Tax = 2, CCBCreditAdj = 100, CreditorRebate = 50, DLAdjustment = 20, AdjforPrint = 40 } };
            return g.CalculateCreditAmount(g).objclsGetCreditAmount;
        }

        // J28
        [Fact]
        public void CreditAmountLessOwnChargesForTariffs313And323()
        {
            // 100 + 50 - (10 + 15 + 3 + 2) - 20
            clsGetCreditAmount result = Credit(313);
            Assert.Equal(100, result.CreditorRebate, 6);
            Assert.Equal(60, result.AdjforPrint, 6);
            // dOffclightamnt equals the own charges 10 + 15 + 3 + 2.
            Assert.Equal(30, result.dOffclightamnt, 6);
            // Tariff 212 gets 130, which is 100 + 50 - 20, with the own charges left out.
            Assert.Equal(130, Credit(212).CreditorRebate, 6);
        }

        /// <summary>
        /// Only the client code and the TDS flag vary; status 3 keeps the rebate in place.
        /// </summary>
        private static clsGetNetAmount Net(int client, bool tds)
        {
            GetNetAmount g = new GetNetAmount
            {
                objclsGetNetAmount = new clsGetNetAmount
                {
                    ClientCode = client, sCurMnthMeterStatus = "3", BillAmount = 4960, PFPenality = 10, Interest = 5,
                    RecordedBMD = 20, TODCharges = 5, Arrears = 200.2, GOKforPrint = 50, dPayableforConsumer = 30,
                    dCrossSubsidyCharges = 30, isTDS = tds, Rebate = 7
                }
            };
            return g.CalcNetAmount(g).objclsGetNetAmount;
        }

        // J29
        [Fact]
        public void NetAmountRoundsToTheRupeeWithTds()
        {
            // client 100: 4960 + 10 + 5 + 20 + 5 + 30 - 30 = 5000 this bill; + 200.2 - 50 = 5150.2
            clsGetNetAmount result = Net(100, true);
            // CurrentBillAmnt holds this bill's charges before arrears and the GOK amount are
            // applied.
            Assert.Equal(5000, result.CurrentBillAmnt, 6);
            // 5150.2 rounds to the nearest rupee, down to 5150, for client 100.
            Assert.Equal(5150, result.FinalNetAmount, 6);
            Assert.Equal(5150, result.NetAmount, 6);
            // The round-off is the rounded amount less the exact one: 5150 - 5150.2.
            Assert.Equal(-0.2, result.RoundoffAmnt, 6);
            // TDS: 0.001 x 5000
            Assert.Equal(5, result.tdsAmount, 6);
            Assert.Equal(5, result.tdsCurrentMonth, 6);
            // On a read status the rebate of 7 passes through unchanged.
            Assert.Equal(7, result.Rebate, 6);
        }

        [Fact]
        public void NetAmountForOtherClientsRoundsUpWithoutDemandOrTod()
        {
            // 4960 + 10 + 5 + 30 - 30 = 4975; + 200.2 - 50 = 5125.2, raised to 5126
            clsGetNetAmount result = Net(200, false);
            // Client 200 leaves out RecordedBMD 20 and TODCharges 5, hence 4975 against client
            // 100's 5000.
            Assert.Equal(4975, result.CurrentBillAmnt, 6);
            Assert.Equal(5126, result.FinalNetAmount, 6);
            // NetAmount keeps the unrounded 5125.2 here, while FinalNetAmount carries the raised
            // whole rupee.
            Assert.Equal(5125.2, result.NetAmount, 6);
            // 5126 - 5125.2 = 0.8.
            Assert.Equal(0.8, result.RoundoffAmnt, 6);
            // isTDS is false, so no TDS is taken.
            Assert.Equal(0, result.tdsAmount, 6);
            // 1000 + 0.1 + 0.2 + 0.7 is a whole 1001, though its double lies just above it
            GetNetAmount g = new GetNetAmount { objclsGetNetAmount = new clsGetNetAmount { ClientCode = 200, sCurMnthMeterStatus = "3", BillAmount = 1000, dCrossSubsidyCharges = 0.1, dAdditionalChargesNonCaptiveRegenrators = 0.2, dWheeledEnergyCaptiveTax = 0.7 } };
            result = g.CalcNetAmount(g).objclsGetNetAmount;
            // Rounding up has to give 1001 and not 1002, with no round-off.
            Assert.Equal(1001, result.FinalNetAmount, 6);
            Assert.Equal(0, result.RoundoffAmnt, 6);
        }

        [Fact]
        public void NetAmountClearsRebatesOnDoorLock()
        {
            // Status 1 is the door-lock case, in which both rebate fields are cleared.
            GetNetAmount g = new GetNetAmount { objclsGetNetAmount = new clsGetNetAmount { ClientCode = 100, sCurMnthMeterStatus = "1", Rebate = 7, RebateforPrint = 7, BillAmount = 100 } };
            clsGetNetAmount result = g.CalcNetAmount(g).objclsGetNetAmount;
            Assert.Equal(0, result.Rebate, 6);
            Assert.Equal(0, result.RebateforPrint, 6);
            // With nothing else set, the final amount is just the bill amount of 100.
            Assert.Equal(100, result.FinalNetAmount, 6);
        }
    }
}
