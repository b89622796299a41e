/*
 * Tests that the open-calculation dialog loads task headers from the task server that
 * TestEnvironment starts. LoadTaskList stores one profile with the given password, opens the
 * dialog, selects that profile's connection and waits for the headers to load. One test expects
 * both headers and the same login to be kept. The other uses a wrong password and expects an empty
 * list and a load error.
 */
using System.Linq;
using System.Threading.Tasks;
using SelviRex.ViewModels;
using Xunit;

namespace AutoTaxImport.Tests
{
    public class LoadCalculationTests : TestEnvironment
    {
        private static async Task<OpenCalculationViewModel> LoadTaskList(string password)
        {
            StoreProfile("Dielňa", LoginId, password);
            new MainViewModel();
            var dialog = new OpenCalculationViewModel();
            // Single throws unless exactly one connection is listed, and StoreProfile writes one
            // row.
            dialog.SelectedConnectionSettings = dialog.ConnectionSettings.Single();
            await dialog.LoadAudanetTaskHeadersAsync();
            Assert.False(dialog.IsBusy);
            return dialog;
        }

        [Fact]
        public async Task TaskListLoadsTheHeadersAndKeepsTheLogin()
        {
            OpenCalculationViewModel dialog = await LoadTaskList(Password);

            Assert.Null(dialog.LoadError);
            // Each header is joined in the order task id, plate, maker, model, as in "T1001
            // BA123XY ŠKODA OCTAVIA".
            Assert.Equal(new[] { "T1001 BA123XY ŠKODA OCTAVIA", "T1002 KE456AB VOLKSWAGEN GOLF" },
                dialog.AudanetTaskHeaders.Items.Select(h => string.Join(" ", h.TaskId, h.PlateNumber, h.ManufacturerName, h.ModelName)));
            Assert.Equal(LoginId, dialog.AudanetTaskHeaders.LoginId);
            Assert.Equal(Password, dialog.AudanetTaskHeaders.Password);
        }

        [Fact]
        public async Task TaskListStaysEmptyAndTellsWhyWhenTheServerRefusesTheLogin()
        {
            OpenCalculationViewModel dialog = await LoadTaskList("wrong");

            Assert.Empty(dialog.AudanetTaskHeaders.Items);
            Assert.Contains("Invalid loginId or password", dialog.LoadError);
        }
    }
}
