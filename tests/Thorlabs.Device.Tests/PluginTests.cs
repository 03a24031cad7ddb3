/*
 * Exercises the LCC25 plugin against the simulated native library. It covers device listing
 * through the entry, opening and closing through the data service, named set and get actions
 * through the SDK and its JSON action catalogue, and the model that mirrors device values. Each
 * test picks the attached serials through Simulator, which sets a process environment variable, so
 * every test sets that shared state itself before using it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Thorlabs.Device.Plugin;
using Thorlabs.Device.Plugin.Common;
using Thorlabs.Device.Plugin.Model;
using Xunit;

namespace Thorlabs.Device.Tests
{
    public class PluginTests
    {
        [Fact]
        public void EntryListsTheAttachedDevices()
        {
            Simulator.Attach("SIM-A", "SIM-B");
            var entry = new LCCPluginEntry();

            string serials;
            // The out overload returns the device count and all serials joined by commas, in
            // attach order.
            Assert.Equal(2, entry.GetAvailableDevices(out serials));
            Assert.Equal("SIM-A,SIM-B", serials);

            var second = entry.GetAvailableDevices()[1];
            Assert.Equal("SIM-B", second.SerialNumber);
            Assert.Equal("LCC25", second.Product);
            Assert.Equal("Thorlabs", second.Manufactory);
            Assert.Equal("SIM2", second.Port);
        }

        [Fact]
        public void OpensAListedDeviceOnly()
        {
            Simulator.Attach("SIM-A");
            var dataService = new LCCDataService();

            // Opening is checked against the attached list: SIM-X is not attached, so the call
            // fails and leaves no serial or connection behind.
            Assert.Equal(LCCDataService.ERROR, dataService.TryOpenDevice("SIM-X"));
            Assert.Equal(string.Empty, dataService.SerialNO);
            Assert.False(dataService.IsConnected);

            Assert.Equal(LCCDataService.SUCCESS, dataService.TryOpenDevice("SIM-A"));
            Assert.Equal("SIM-A", dataService.SerialNO);
            Assert.Equal("1.0.0", dataService.GetHardwareVersion());
            Assert.Equal(0, dataService.TryCloseDevice());
            Assert.False(dataService.IsConnected);
        }

        [Fact]
        public void SdkSetsAndQueriesTheDevice()
        {
            Simulator.WithOpenDevice(dataService =>
            {
                var sdk = new LCCSDK(dataService);
                // Actions are found by name and take a numeric argument; SetOutputMode takes the
                // mode's numeric value, here 2.
                sdk.InvokeNonQueryAction("SetVoltage1", 12.5);
                sdk.InvokeNonQueryAction("SetOutputMode", 2);
                double value;
                // Results come back through out parameters: a double for numeric readings and a
                // string for version text.
                sdk.InvokeQueryAction("GetVoltage1", out value);
                Assert.Equal(12.5, value);
                sdk.InvokeQueryAction("GetOutputMode", out value);
                Assert.Equal(2, value);
                string version;
                sdk.InvokeQueryAction("GetHardwareVersion", out version);
                Assert.Equal("1.0.0", version);

                // Names for a third voltage channel are rejected both when setting and when
                // getting.
                Assert.ThrowsAny<Exception>(() => sdk.InvokeNonQueryAction("SetVoltage3", 1));
                Assert.ThrowsAny<Exception>(() => sdk.InvokeQueryAction("GetVoltage3", out value));
                // The device refuses a voltage above 25 V.
                Assert.ThrowsAny<Exception>(() => sdk.InvokeNonQueryAction("SetVoltage1", 30));
                // Reading back shows that the refused 30 V left the earlier 12.5 V in place.
                sdk.InvokeQueryAction("GetVoltage1", out value);
                Assert.Equal(12.5, value);
            });
        }

        [Fact]
        public void ActionsDescribeNamesRangesAndEnums()
        {
            // A data service with no open device is enough to build the catalogue.
            var actions = JArray.Parse(new LCCSDK(new LCCDataService()).GetActions());

            // Single also proves that the name appears exactly once in the catalogue.
            var setFrequency = actions.Single(a => (string)a["Name"] == "SetFrequency");
            var parameter = setFrequency["Parameters"][0];
            Assert.Equal("Frequency", (string)parameter["Name"]);
            Assert.Equal(0.5, (double)parameter["Min"]);
            Assert.Equal(150, (double)parameter["Max"]);
            Assert.Equal("Hz", (string)parameter["Unit"]);

            var setOutputMode = actions.Single(a => (string)a["Name"] == "SetOutputMode");
            // The enum definition is a comma list: the enum name first, then label and value
            // pairs, so Modulation is 0, OUT_V1 is 1 and OUT_V2 is 2.
            Assert.Equal("Modulation,0,OUT_V1,1,OUT_V2,2", (string)setOutputMode["Parameters"][0]["EnumDefinition"]);
            // Get actions carry their unit at the top level, while set actions carry it per
            // parameter.
            Assert.Equal("V", (string)actions.Single(a => (string)a["Name"] == "GetVoltage1")["Unit"]);
            Assert.DoesNotContain(actions, a => (string)a["Name"] == "SetRemote");
        }

        [Fact]
        public void ModelReadsWritesAndFollowsTheDevice()
        {
            Simulator.WithOpenDevice(dataService =>
            {
                var model = new LCCModel(dataService);
                // Init loads the current device values, which the simulator starts at 5 V, 10 V
                // and 10 Hz.
                model.Init();
                Assert.Equal(5.0, model.V1);
                Assert.Equal(10.0, model.V2);
                Assert.Equal(10.0, model.Freq);

                // Property setters write through to the device at once, as reading the data
                // service directly shows.
                model.V2 = 7.25;
                Assert.Equal(7.25, dataService.GetVoltage2());

                var changed = new List<string>();
                model.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
                // The mode is changed through the SDK, outside the model, so the model only learns
                // of it on UpdateStatus.
                new LCCSDK(dataService).InvokeNonQueryAction("SetOutputMode", (double)LCCOutputMode.OUT_V2);
                model.UpdateStatus();
                Assert.Equal(LCCOutputMode.OUT_V2, model.LCCMode);
                Assert.Contains("LCCMode", changed);
                Assert.False(model.IsFreqShow);

                changed.Clear();
                model.LCCMode = LCCOutputMode.Modulation;
                // Changing LCCMode also raises a notification for the derived IsModulation flag.
                Assert.Contains("IsModulation", changed);

                // A refused value throws and keeps the old one.
                Assert.ThrowsAny<Exception>(() => model.V1 = 26);
                // 26 V is above the 25 V limit, so the setter throws and the model keeps 5 V.
                Assert.Equal(5.0, model.V1);
            });
        }

        [Fact]
        public void ALostDeviceFailsEveryCall()
        {
            Simulator.WithOpenDevice(dataService =>
            {
                // Attaching no serials removes the open device from the simulator while the
                // service still holds it open.
                Simulator.Attach();
                Assert.ThrowsAny<Exception>(() => dataService.GetVoltage1());
                // UpdateStatus passes the device failure on to the caller.
                Assert.ThrowsAny<Exception>(() => new LCCModel(dataService).UpdateStatus());
            });
        }
    }
}
