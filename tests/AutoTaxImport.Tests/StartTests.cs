/*
 * Checks that desktop help shows until a profile is stored, and that the password is stored
 * encrypted in connections.xml but read back as plain text.
 */
using System.Linq;
using System.Xml.Linq;
using SelviRex.Models;
using SelviRex.ViewModels;
using Xunit;

namespace AutoTaxImport.Tests
{
    public class StartTests : TestEnvironment
    {
        [Fact]
        public void DesktopHelpShowsUntilAProfileIsStoredAndThePasswordComesBackDecrypted()
        {
            Assert.True(new MainViewModel().ShowDesktopHelp);

            StoreProfile("Dielňa", LoginId, Password);

            Assert.False(new MainViewModel().ShowDesktopHelp);
            // The raw XML value must differ from the plain password.
            Assert.NotEqual(Password, XDocument.Load("connections.xml").Descendants("UserPassword").Single().Value);
            ConnectionSettingsData row = new ConnectionSettings().GetRows().Single();
            Assert.Equal(new[] { "Dielňa", LoginId, Password }, new[] { row.ProfileName, row.UserName, row.UserPassword });
        }
    }
}
