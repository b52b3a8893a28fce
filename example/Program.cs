/*
 * Prices one sample two-month bill in stages: units from the meter readings, then energy charge,
 * fixed charge, FAC and tax, which are added up for the net amount. Each stage is built the same
 * way: its object holds an input holder, its calculate method is given the object itself, and the
 * returned object is assigned back before its holder's result is read.
 */
using System;
using ZALDENIX.CALCULATION;

// One two-month bill of the sample account SAMPLE-001 (db/sample.sql), each part fed from the one before.
const string Account = "SAMPLE-001", Previous = "2026-04-01", Reading = "2026-06-01";
// BM is the number of months billed; every stage that takes BM gets this same value, so the stages
// price the same period.
const double BM = 2;

// The readings IR 1200 and FR 1500 with meter constant 1 go in; the units that come out feed every
// later stage.
double units = GetUnits.CalculateUnits(new clsGetUnits { sCurMnthMeterStatus = "3", IR = 1200, FR = 1500, MeterConstant = 1, ClientCode = 100, TariffCode = 221, TariffCategory = "LT" });
Console.WriteLine($"Units:         {units}");

GetEC ec = new GetEC { objclsGetEC = new clsGetEC { AccountId = Account, PreveiousReadingDate = Previous, sReadingDate = Reading, BM = BM, Units = units, sCurMnthMeterStatus = "3", ClientCode = 100, TariffCategory = "LT" } };
// The result is assigned back because the slab lines below are read from the returned object's
// lstECSlabDetailsTemp.
ec = ec.CalculateEC(ec);
foreach (clsGetEC line in ec.lstECSlabDetailsTemp)
{
    Console.WriteLine($"  EC slab {line.Sequence}:   {line.ECUnitsSlab} x {line.ECRateSlab} = {line.ECSlabAmount}");
}
Console.WriteLine($"Energy charge: {ec.objclsGetEC.EC}");

GetFC fc = new GetFC { objclsGetFC = new clsGetFC { AccountId = Account, PrevReadingDate = Previous, sReadingDate = Reading, BM = BM, Units = units, ClientCode = 100, TariffCategory = "LT" } };
fc = fc.CaluclateFC(fc);
Console.WriteLine($"Fixed charge:  {fc.objclsGetFC.FC}");

GetFAC fac = new GetFAC { objclsGetFAC = new clsGetFAC { TariffCode = 221, prevreadingdate = Previous, sReadingDate = Reading, BM = BM, Units = units, MeterConstant = 1, sCurMnthMeterStatus = "3", ClientCode = 100 } };
fac = fac.CaluclateFAC(fac);
Console.WriteLine($"FAC:           {fac.objclsGetFAC.FAC}");

// Tax takes the energy charge just computed, so this stage can only run after CalculateEC.
GetTax tax = new GetTax { objclsGetTax = new clsGetTax { TariffCode = 221, BM = BM, Units = units, EC = ec.objclsGetEC.EC } };
tax = tax.CalcTax(tax);
Console.WriteLine($"Tax:           {tax.objclsGetTax.Tax}");

// BillAmount is the sum of the four earlier results, so the net amount has to be computed last.
GetNetAmount net = new GetNetAmount { objclsGetNetAmount = new clsGetNetAmount { ClientCode = 100, sCurMnthMeterStatus = "3", BillAmount = ec.objclsGetEC.EC + fc.objclsGetFC.FC + fac.objclsGetFAC.FAC + tax.objclsGetTax.Tax } };
net = net.CalcNetAmount(net);
Console.WriteLine($"Net amount:    {net.objclsGetNetAmount.FinalNetAmount} (round-off {net.objclsGetNetAmount.RoundoffAmnt})");
