/*
 * Imports tasks from the test server through the private _importAudanetCalculationFromServer and
 * checks what lands in CalculationModel. That covers every vehicle field, each position list, the
 * sums, and which calculation becomes current. It also covers culture-independent number parsing,
 * a server fault for an unknown id, and CloseCalculation emptying the model.
 */
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using SelviRex.Models;
using SelviRex.ViewModels;
using Xunit;

namespace AutoTaxImport.Tests
{
    public class ImportTests : TestEnvironment
    {
        /// <summary>
        /// Imports a task from the stand-in the way _loadAudanetCalculationsFromServer does once the
        /// dialog is closed with Open.
        /// </summary>
        internal static MainViewModel Import(string taskId)
        {
            var viewModel = new MainViewModel();
            CallPrivate(viewModel, "_importAudanetCalculationFromServer", taskId, LoginId, Password);
            return viewModel;
        }

        /// <summary>
        /// Row joins values with the current culture, which formats both sides of each comparison
        /// alike. For example, 38.5 prints as 38,5 or 38.5 depending on culture, but it matches on
        /// both sides.
        /// </summary>
        private static string Row(params object[] values)
        {
            return string.Join("|", values);
        }

        [Fact]
        public void ImportFillsTheVehicleAndEveryListOfTheCalculation()
        {
            MainViewModel viewModel = Import("T1001");

            Vehicle v = viewModel.CalculationModel.VehicleInfo;
            Assert.Equal(
                Row("TMBJG7NE5K0123456", "ŠKODA", "OCTAVIA", "Combi 2.0 TDI", "BA123XY", "2019-03-14", "SK", "2027-03-14", "2027-03-20",
                    "Pán", "Ján", "Kováč", "110", "1968", "Diesel", "1430", "1960", "Strieborná", "84500", "km", "Osobné vozidlo"),
                Row(v.VIN, v.ManufacturerName, v.ModelName, v.SubModelName, v.PlateNumber, v.FirstRegistrationDate, v.RegistrationCountry, v.NextTechCheck, v.NextEmissionTest,
                    v.VehicleOwnerSalutation, v.VehicleOwnerFirstName, v.VehicleOwnerLastName, v.EnginePower, v.EngineSize, v.EngineType, v.CurbWeight, v.GrossWeight, v.Color, v.Mileage, v.MileageUnit, v.VehicleKind));

            // With exactly one calculation, that calculation also becomes Current, the model
            // counts as loaded, and the desktop help is hidden.
            Calculation c = Assert.Single(viewModel.CalculationModel.Items);
            Assert.Same(c, viewModel.CalculationModel.Current);
            Assert.True(viewModel.CalculationLoaded);
            Assert.False(viewModel.ShowDesktopHelp);
            // CaptureDate stays the document's text, time included, because Calculation keeps it
            // as a string.
            Assert.Equal(Row("1", "C-1001-1", "2026-11-20T09:15:00", 38.5, 42, 48, 45), Row(c.ItemId, c.CalculationId, c.CaptureDate, c.Rate1, c.Rate2, c.Rate3, c.RatePaint));
            Assert.StartsWith("Kalkulácia C-1001-1", c.EditedOutput);

            // The third part, with SGN 9999, has an empty TechnicalGroup, which the export test
            // sees again as an empty TechnicalUnit. Its quantity of 4 is kept as read.
            Assert.Equal(new[]
            {
                Row("E", "101", "Nárazník predný", "5E0807221", 245.6, "EUR", 1, "0411", "Karoséria", "NARAZNIK P", "0411-01"),
                Row("E", "102", "Svetlomet ľavý", "5E1941015", 389.9, "EUR", 1, "1411", "Osvetlenie", "SVETLOMET L", "1411-01"),
                Row("E", "103", "Upevňovacia spona", "N0195961", 2.4, "EUR", 4, "9999", "", "SPONA", "9999-01")
            }, c.SpareParts.Select(p => Row(p.RepTyp, p.GId, p.PartDesc, p.PartNo, p.Price, p.Currency, p.Qty, p.PartSGN, p.TechnicalGroup, p.PartTextNoSGN, p.PartPosIdSGN)));
            Assert.Equal(new[]
            {
                Row("Nárazník predný D+M", "0411 10", 57, "EUR", "1", "AW", 15, "STD", 1.5, "E", "1"),
                Row("Svetlomet ľavý vymeniť", "1411 10", 48, "EUR", "2", "AW", 10, "STD", 1, "E", "2")
            }, c.Labours.Select(l => Row(l.CompositeDesc, l.LbrPosNo, l.Price, l.Currency, l.Category, l.WuNoUnit, l.WuNoVal, l.HrNoUnit, l.HrNoVal, l.RepTypFlag, l.RepOrder)));
            // Detailed labour keeps the repair description apart from the part text: 5 units over
            // 0.5 hours for 19 EUR.
            Assert.Equal(new[] { Row("I", "201", 19, "EUR", "Blatník predný ľavý", "vyrovnať", "AW", 5, "STD", 0.5) },
                c.LabourIdtls.Select(l => Row(l.RepTyp, l.GId, l.Price, l.Currency, l.PartDesc, l.RepDesc, l.WuNetUnit, l.WuNetVal, l.WuNetHrNoUnit, l.WuNetHrNoVal)));
            Assert.Equal(new[] { Row("9001", 31.5, "EUR", "Príprava lakovania", "L", "AW", 7, "STD", 0.7) },
                c.PaintPreparations.Select(p => Row(p.LbrPosNo, p.Price, p.Currency, p.CompositeDesc, p.Category, p.WuNoUnit, p.WuNoVal, p.HrNoUnit, p.HrNoVal)));
            Assert.Equal(new[] { Row("L", "301", 108, "EUR", "Nárazník predný lakovať", "Nový diel", "0411 L1", "L", "AW", 24, "STD", 2.4) },
                c.Paints.Select(p => Row(p.RepTyp, p.GId, p.Price, p.Currency, p.Desc, p.RepTypDesc, p.LbrPosNo, p.Category, p.WuNoUnit, p.WuNoVal, p.HrNoUnit, p.HrNoVal)));
            Assert.Equal(new[] { Row("X", "401", 15, "EUR", "Ekologická likvidácia") },
                c.ExtraItems.Select(e => Row(e.RepTyp, e.GId, e.Price, e.Currency, e.Desc)));
            Assert.Equal(Row(12.3, 15, 86.4), Row(c.ExpendableMaterial, c.AdditionalCosts, c.PaintMaterial));
        }

        [Fact]
        public void ImportReadsTheSameNumbersOnAMachineWhoseCultureUsesADecimalPoint()
        {
            // Under en-US the decimal separator is a point, so the import must read the document's
            // numbers independently of the current culture. The asserts compare doubles, not
            // strings.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

            Calculation c = Import("T1001").CalculationModel.Current;

            Assert.Equal(new[] { 245.6, 389.9, 2.4 }, c.SpareParts.Select(p => p.Price));
            Assert.Equal(new[] { 1.5, 1 }, c.Labours.Select(l => l.HrNoVal));
            Assert.Equal(38.5, c.Rate1);
        }

        [Fact]
        public void ImportOfATaskWithSeveralCalculationsLeavesTheChoiceToTheUser()
        {
            MainViewModel viewModel = Import("T1002");

            // With two calculations neither is made Current, yet the list and the vehicle are
            // still filled.
            Assert.Equal(new[] { "C-1002-1", "C-1002-2" }, viewModel.CalculationModel.Items.Select(c => c.CalculationId));
            Assert.Null(viewModel.CalculationModel.Current);
            Assert.Equal("KE456AB", viewModel.CalculationModel.VehicleInfo.PlateNumber);
        }

        [Fact]
        public void UnknownTaskIdReachesTheCallerAsAnError()
        {
            var viewModel = new MainViewModel();

            // The server's soap:Client fault reaches the caller as a FaultException carrying the
            // server's text, and the model is not marked as loaded.
            var fault = Assert.ThrowsAny<FaultException>(() => CallPrivate(viewModel, "_importAudanetCalculationFromServer", "T9999", LoginId, Password));
            Assert.Contains("Unknown task id T9999", fault.Message);
            Assert.False(viewModel.CalculationLoaded);
        }

        [Fact]
        public void CloseCalculationEmptiesTheModel()
        {
            MainViewModel viewModel = Import("T1001");

            // Afterwards the list, the current choice and the loaded flag are all reset, leaving
            // the model as it was before any import.
            viewModel.CloseCalculation.Execute(null);

            Assert.Empty(viewModel.CalculationModel.Items);
            Assert.Null(viewModel.CalculationModel.Current);
            Assert.False(viewModel.CalculationLoaded);
        }
    }
}
