/*
 * Tests shell services on top of the simulated plugin: the shared device detail list, the support
 * window's text and the update check. The static constructor bootstraps the plugin and creates the
 * device entry on the CommonServices instance once, so all tests share that instance and its list.
 * The update theory serves each server document from a local HttpListener and expects one message
 * key for each kind of answer.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using CommonServiceLocator;
using Thorlabs.Device.Plugin;
using Thorlabs.Device.Shared;
using Thorlabs.Device.Shared.Helper;
using Thorlabs.Device.Shell.Infrastructure;
using Thorlabs.Device.Shell.Localization;
using Thorlabs.Device.Shell.ViewModel;
using Unity;
using Xunit;

namespace Thorlabs.Device.Tests
{
    public class ShellTests
    {
        private static readonly CommonServices services;

        static ShellTests()
        {
            // A static constructor runs once per type, so bootstrapping happens once for all tests
            // here.
            new PluginBootstrapper().Run();
            services = CommonServices.GetInstance();
            services.CreateEntry();
        }

        [Fact]
        public void DeviceListFollowsAttachedDevices()
        {
            Simulator.Attach("SIM-A", "SIM-B");
            // The list is updated in place when devices change, not replaced by a new list.
            var list = services.GetAllDevicesDetailList();
            var first = list.Single(d => d.SerialNumber == "SIM-A");

            Simulator.Attach("SIM-A", "SIM-C");
            Assert.Same(list, services.GetAllDevicesDetailList());

            Assert.Equal(new[] { "SIM-A", "SIM-C" }, list.Select(d => d.SerialNumber));
            // The entry for a device that stayed attached keeps its object identity, while SIM-B
            // leaves and SIM-C is added.
            Assert.Same(first, list[0]);
            Assert.Equal("SIM2", list[1].FriendlyName);
        }

        [Fact]
        public void SupportShowsTheDeviceThenTheLog()
        {
            var marker = Guid.NewGuid().ToString();
            LogHelper.Info(marker);
            Simulator.WithOpenDevice(dataService =>
            {
                // The open data service is registered in the Unity container before the view model
                // is built.
                ServiceLocator.Current.GetInstance<IUnityContainer>().RegisterInstance(dataService);
                var text = new SupportWindowViewModel().LogMessage;

                Assert.StartsWith("Product Name : LCC25\r\nSerial Number : SIM-A\r\nHardware Version : 1.0.0\r\n", text);
                // The device header comes first, then a dashed separator, then the log that holds
                // the marker written above.
                Assert.True(text.IndexOf(marker) > text.IndexOf("-----"));
            });
        }

        [Theory]
        [InlineData("{\"Products\":[{\"Name\":\"LCC25\",\"Version\":\"99.0\",\"Installer\":\"setup.exe\"}]}", ShellLocalizationKey.CanUpdate, true)]
        [InlineData("{\"Products\":[{\"Name\":\"LCC25\",\"Version\":\"CURRENT\",\"Installer\":\"setup.exe\"}]}", ShellLocalizationKey.NoNeedToUpdate, false)]
        [InlineData("{\"Products\":[{\"Name\":\"OTHER\",\"Version\":\"99.0\"}]}", ShellLocalizationKey.VersionNotFound, false)]
        [InlineData("{\"Products\":[", ShellLocalizationKey.ParsingError, false)]
        [InlineData(null, ShellLocalizationKey.ServerUnavailable, false)]
        public void UpdateCheckReadsTheServerDocument(string document, ShellLocalizationKey expected, bool canUpdate)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:18731/");
            // With a null document no listener starts, so nothing answers on the port and the
            // check reports the server as unavailable.
            if (document != null)
            {
                listener.Start();
                // CURRENT becomes the running product version, so that row sees an equal version
                // and needs no update.
                var body = Encoding.UTF8.GetBytes(document.Replace("CURRENT", ThorlabsProduct.Version));
                // Answers exactly one request on a background task, then closes the response.
                Task.Run(() =>
                {
                    var context = listener.GetContext();
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });
            }

            try
            {
                var viewModel = new UpdateWindowViewModel();
                // The resulting message depends on how the answer reads: a newer version, the same
                // version, a missing product or malformed JSON.
                viewModel.RefreshCommandExecute();

                Assert.Equal(LocalizationService.GetInstance().GetLocalizationString(expected), viewModel.Message);
                Assert.Equal(canUpdate, viewModel.CanUpdate);
                Assert.Equal(canUpdate, viewModel.DownloadCommand.CanExecute(null));
            }
            finally
            {
                // Runs even when an assertion fails, so the port is free for the next theory row.
                listener.Close();
            }
        }
    }
}
