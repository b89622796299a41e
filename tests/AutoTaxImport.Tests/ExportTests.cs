/*
 * Imports tasks T1001 and T1002 through ImportTests.Import and runs the private
 * _prepareAutoTaxModel on the current calculation. It then checks the AutoTax rows, rates and
 * vehicle, plus an XmlSerializer round trip of the result.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using SelviRex.Models;
using SelviRex.ViewModels;
using Xunit;

namespace AutoTaxImport.Tests
{
    public class ExportTests : TestEnvironment
    {
        [Fact]
        public void ExportMapsTheCalculationToAutoTaxAndSerializesIt()
        {
            MainViewModel viewModel = ImportTests.Import("T1001");

            CallPrivate(viewModel, "_prepareAutoTaxModel");

            AutoTaxModel output = viewModel.AutoTaxOutput;
            // string.Join formats doubles with the current culture, so the expected rows assume a
            // decimal comma. The two material sums appear as the last two spare parts, and only
            // the paint material is marked as paint.
            Assert.Equal(new[]
            {
                "Nárazník predný|245,6|False|Karoséria",
                "Svetlomet ľavý|389,9|False|Osvetlenie",
                "Upevňovacia spona|2,4|False|",
                "Režijný materiál|12,3|False|",
                "Lak materiál|86,4|True|"
            }, output.SpareParts.Select(p => string.Join("|", p.Name, p.Price, p.IsPaint, p.TechnicalUnit)));
            // Labour rows come from labours, detailed labours, paints and paint preparation. They
            // end with the additional costs of 15, entered as a direct price with no hours.
            Assert.Equal(new[]
            {
                "Nárazník predný D+M|57|1|1,5|15|False|False",
                "Svetlomet ľavý vymeniť|48|2|1|10|False|False",
                "Blatník predný ľavý vyrovnať|19|1|0,5|5|False|False",
                "Nárazník predný lakovať|108|L|2,4|24|True|False",
                "Príprava lakovania|31,5|L|0,7|7|True|False",
                "Vedľajšie náklady|15||0|0|False|True"
            }, output.Labours.Select(l => string.Join("|", l.Name, l.TotalPrice, l.Rate, l.NumberOfHours, l.NumberOfUnits, l.IsPaint, l.IsPriceEnteredDirectly)));
            // Ten work units per hour matches the first labour: 15 units over 1.5 hours.
            Assert.Equal("10|38,5|42|48|45", string.Join("|", output.RateNumberOfWuForHour, output.Rate1, output.Rate2, output.Rate3, output.RatePaint));
            // The export shares the imported Vehicle object itself.
            Assert.Same(viewModel.CalculationModel.VehicleInfo, output.VehicleInfo);

            var serializer = new XmlSerializer(typeof(AutoTaxModel));
            var written = new StringWriter();
            serializer.Serialize(written, output);
            var read = (AutoTaxModel)serializer.Deserialize(new StringReader(written.ToString()));
            Assert.Equal("TMBJG7NE5K0123456", read.VehicleInfo.VIN);
            Assert.Equal(output.SpareParts.Select(p => p.Name), read.SpareParts.Select(p => p.Name));
            Assert.Equal(output.Labours.Select(l => l.TotalPrice), read.Labours.Select(l => l.TotalPrice));
        }

        [Fact]
        public void ExportTakesTheChosenCalculationAndLeavesOutSumsThatAreZero()
        {
            MainViewModel viewModel = ImportTests.Import("T1002");
            viewModel.CalculationModel.Current = viewModel.CalculationModel.Items[1];

            CallPrivate(viewModel, "_prepareAutoTaxModel");

            Assert.Equal("Dvere predné pravé|612|Karoséria", string.Join("|", viewModel.AutoTaxOutput.SpareParts.Select(p => string.Join("|", p.Name, p.Price, p.TechnicalUnit))));
            // The chosen calculation of T1002 has no labour, so it yields no labour rows and a
            // zero units-per-hour rate.
            Assert.Empty(viewModel.AutoTaxOutput.Labours);
            Assert.Equal(0, viewModel.AutoTaxOutput.RateNumberOfWuForHour);
        }
    }
}
