/*
 * Checks that an interlocked mode list built on a platform holds a single current mode. The mode
 * starts empty, each setMode replaces it, and its console output names the device.
 */
using Crestron.DeviceDrivers.SDK;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Unifi.Protect.Platform;
using System.Collections.Generic;
using Xunit;

namespace SOLNOTEC.Tests
{
    public class ListInterlockTests
    {
        // A platform's interlock list keeps one current mode and setMode logs the device.
        [Fact]
        public void SetModeKeepsOneCurrentMode()
        {
            using Platform platform = new Platform(new DriverControllerCreationArgs(), new DriverImplementationResources());
            CPLLCSDKDeviceListInterlock list = new CPLLCSDKDeviceListInterlock(platform, new SOLNOTECListButtonsDevice { ID = "d1", Name = "Alarm Panel", coverType = "modes" }, "Mode", 3);
            List<string> lines = new List<string>();
            // The console lines are collected so the test can later look for the device name in
            // them.
            list.onConsole = lines.Add;
            Assert.Equal("", list.Current);
            list.setMode("Away");
            Assert.Equal("Away", list.Current);
            list.setMode("Home");
            Assert.Equal("Home", list.Current);
            Assert.Contains(lines, l => l.Contains("Alarm Panel"));
        }
    }
}
