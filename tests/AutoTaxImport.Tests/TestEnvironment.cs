/*
 * What every test starts from: the sk-SK culture the program is made for, the test output folder as
 * working directory (Data\SGNList.xml is there, connections.xml is written there) with no stored
 * profile, and the Audanet stand-in at the address App.config gives the client.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Xml.Linq;
using AudanetServer;
using SelviRex.AudanetServiceReference;
using SelviRex.Helpers;
using SelviRex.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoTaxImport.Tests
{
    public abstract class TestEnvironment : IDisposable
    {
        protected const string LoginId = "workshop";
        protected const string Password = "secret";

        private readonly AudanetTaskServer server;

        protected TestEnvironment()
        {
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("sk-SK");
            Thread.CurrentThread.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture;
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            File.Delete("connections.xml");

            string address = new TaskServicePortClient().Endpoint.Address.Uri.ToString();
            this.server = new AudanetTaskServer(address, "Tasks", LoginId, Password);
            this.server.Start();
        }

        public void Dispose()
        {
            this.server.Stop();
            File.Delete("connections.xml");
        }

        /// <summary>
        /// Stores one profile in the layout ConnectionSettings.Save writes.
        /// </summary>
        protected static void StoreProfile(string profileName, string userName, string userPassword)
        {
            new XElement("Data", new XElement("Rows", new XElement("Row",
                new XElement("ProfileName", profileName),
                new XElement("UserName", userName),
                new XElement("UserPassword", CryptorEngine.Encrypt(userPassword, true))))).Save("connections.xml");
        }

        /// <summary>
        /// Calls a private method of MainViewModel and lets its own exception through.
        /// </summary>
        protected static void CallPrivate(MainViewModel viewModel, string methodName, params object[] arguments)
        {
            try
            {
                typeof(MainViewModel).GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewModel, arguments);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }
}
