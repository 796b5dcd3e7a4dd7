/*
 * Exercises the platform end to end against a local gateway started from sample data. It covers
 * the connection definition, the switches paired with cameras, how failed links are reported and
 * retried, privacy moving in both directions, and the flag file that toggles testing output.
 * Configuration goes through the first definition step with four connection values. Private state
 * is read by reflection, so renaming those fields breaks these tests.
 */
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Newtonsoft.Json.Linq;
using SOLNOTEC.Devices;
using SOLNOTEC.SDK.Extensions;
using SOLNOTEC.SDK.Platform;
using SOLNOTEC.SDK.Platform.Definitions;
using SOLNOTEC.SDK.Unifi.Protect.Platform;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;
using static Crestron.DeviceDrivers.SDK.EntityModel.DataDrivenConfigurationController;

namespace SOLNOTEC.Tests
{
    public class PlatformTests
    {
        /// <summary>
        /// Empty creation arguments and resources are enough to build a platform for these tests.
        /// </summary>
        private static Platform create() => new Platform(new DriverControllerCreationArgs(), new DriverImplementationResources());

        /// <summary>
        /// Fills address, port 443, username and password, then starts the first step. A null
        /// result means no item reported an error.
        /// </summary>
        private static ConfigurationItemErrors apply(Platform platform, string address, string username = TestGateway.User, string password = TestGateway.Password)
            => platform.ConfigurationController.ApplyConfiguration(ApplyConfigurationAction.Start, platform.ConfigurationController.Args.Definition.Steps[0], new Dictionary<string, DriverEntityValue?>
            {
                [CPLLCIO.AddressId] = new DriverEntityValue(address),
                [CPLLCIO.PortId] = new DriverEntityValue(443L),
                [CPLLCIO.UsernameId] = new DriverEntityValue(username),
                [CPLLCIO.PasswordId] = new DriverEntityValue(password),
            });

        /// <summary>
        /// Casts every configured device, so any device that is not a paired switch makes this
        /// throw.
        /// </summary>
        private static List<CPLLCSDKPairedSwitch> switches(Platform platform) => platform.getConfiguredDevices().Cast<CPLLCSDKPairedSwitch>().ToList();

        /// <summary>
        /// Single throws unless exactly one switch has this name.
        /// </summary>
        private static CPLLCSDKPairedSwitch porch(Platform platform) => switches(platform).Single(_ => _.Name == "Front Porch");

        /// <summary>
        /// Reads the porch camera record held by the gateway. Privacy counts as on when any privacy
        /// zone is named Privacy.
        /// </summary>
        private static bool hasPrivacy(Stubs.Gateway.GatewayServer gateway) => gateway.Find("cameras", TestGateway.Porch)["privacyZones"].Any(_ => (string)_["name"] == "Privacy");

        /// <summary>
        /// Returns the value of a private instance field. GetField only finds private fields
        /// declared on the exact type given, so callers pass CPLLCSDKPlatform for retry and
        /// Platform for unifiDreamMachine.
        /// </summary>
        private static object field(Type type, object owner, string name) => type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        [Fact]
        public void StartDefinesTheConnectionItemsInOneStep()
        {
            using Platform platform = create();
            ConfigurationDefinition definition = platform.ConfigurationController.Args.Definition;
            // The items must come in this order, which is why the port default is checked at index
            // 1.
            Assert.Equal(new[] { CPLLCIO.AddressId, CPLLCIO.PortId, CPLLCIO.UsernameId, CPLLCIO.PasswordId }, definition.Items.Select(_ => _.Id));
            Assert.All(definition.Items, _ => Assert.Equal(definition.Steps.Single(), _.StepId));
            Assert.Equal(443L, definition.Items[1].DefaultValue?.LongValue);
            Assert.Empty(platform.getConfiguredDevices());
        }

        [Fact]
        public void ConfigurePairsOneSwitchPerCameraOnce()
        {
            using var gateway = TestGateway.Start();
            using Platform platform = create();
            Assert.Null(apply(platform, gateway.Address));
            // One switch per camera, named after it. Sorting makes the check independent of the
            // order the gateway lists cameras.
            Assert.Equal(new[] { "Back Yard", "Front Porch", "Garage Side" }, switches(platform).Select(_ => _.Name).OrderBy(_ => _));
            Assert.All(switches(platform), _ => Assert.Equal(DeviceUxCategory.Switch, _.UxCategory));
            Assert.True(switches(platform).Single(_ => _.Name == "Back Yard").State);
            Assert.False(porch(platform).State);
            // In the sample data, Back Yard starts with privacy on and Front Porch with it off.
            // Garage Side is not available.
            Assert.False(switches(platform).Single(_ => _.Name == "Garage Side").isAvailable);

            // Applying again with the same gateway must not add a second set of switches.
            Assert.Null(apply(platform, gateway.Address));
            Assert.Equal(3, platform.getConfiguredDevices().Count);
        }

        [Fact]
        public void WrongLoginOrMissingValuesLinkNothingAndAreNotRetried()
        {
            using var gateway = TestGateway.Start();
            using (Platform platform = create())
            {
                ConfigurationItemErrors errors = apply(platform, gateway.Address, password: "wrong");
                // A rejected login flags both username and password. Sorting the keys avoids
                // depending on dictionary order.
                Assert.Equal(new[] { CPLLCIO.PasswordId, CPLLCIO.UsernameId }, errors.Keys.OrderBy(_ => _));
                Assert.Null(field(typeof(CPLLCSDKPlatform), platform, "retry"));
                Assert.Empty(platform.getConfiguredDevices());
            }
            // An empty username or an empty address returns no errors. Yet nothing is linked and
            // no retry is scheduled.
            foreach (var (address, username) in new[] { (gateway.Address, ""), ("", TestGateway.User) })
            {
                using Platform platform = create();
                Assert.Null(apply(platform, address, username));
                Assert.Null(field(typeof(CPLLCSDKPlatform), platform, "retry"));
                Assert.Empty(platform.getConfiguredDevices());
            }
        }

        [Fact]
        public void UnreachableAddressIsReportedAndRetriedUntilTheGatewayAnswers()
        {
            int port = TestGateway.FreePort();
            using Platform platform = create();
            platform.linkRetrySeconds = 1;
            // With nothing listening on the port, only the address item is flagged. The one-second
            // retry interval keeps the wait short.
            Assert.Equal(new[] { CPLLCIO.AddressId }, apply(platform, "127.0.0.1:" + port).Keys);
            Assert.Empty(platform.getConfiguredDevices());

            using var gateway = TestGateway.Start(port);
            // Starting the gateway on that same port lets a later retry succeed. The retry field
            // is cleared once the switches exist.
            Assert.True(TestGateway.Eventually(() => platform.getConfiguredDevices().Count == 3, 15));
            Assert.Null(field(typeof(CPLLCSDKPlatform), platform, "retry"));
        }

        [Fact]
        public void TriggerTogglesTheCameraPrivacyAndTheSwitchFollows()
        {
            using var gateway = TestGateway.Start();
            using Platform platform = create();
            apply(platform, gateway.Address);
            // Each trigger flips privacy on the gateway, and the switch state follows. Two
            // triggers bring it back to off.
            porch(platform).Trigger("test");
            Assert.True(hasPrivacy(gateway));
            Assert.True(porch(platform).State);
            porch(platform).Trigger("test");
            Assert.False(hasPrivacy(gateway));
            Assert.False(porch(platform).State);
        }

        [Fact]
        public void PrivacyChangedOnTheGatewayReachesTheSwitchAtTheNextPoll()
        {
            using var gateway = TestGateway.Start();
            using Platform platform = create();
            apply(platform, gateway.Address);
            int shown = 0;
            porch(platform).onValuesChanged += _ => shown++;
            gateway.Patch("cameras", TestGateway.Porch, JObject.Parse("{\"privacyZones\":[{\"id\":0,\"name\":\"Privacy\"}]}"));

            // Calls the camera refresh directly instead of waiting for the poll timer. The change
            // must raise onValuesChanged exactly once.
            Assert.True(((SOLNOTECUnifiProtect)field(typeof(Platform), platform, "unifiDreamMachine")).getProtectCameras());
            Assert.True(porch(platform).State);
            Assert.Equal(1, shown);
        }

        [Fact]
        public void DebugFlagFileTurnsTestingModeOnAndOffAndDisposeStopsWatching()
        {
            // The debug flag file is named after the platform assembly. Its presence turns testing
            // mode on.
            string flag = "/user/SOLNOTEC-Logging/debugging/modules/" + typeof(Platform).Assembly.GetName().Name;
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            using var gateway = TestGateway.Start();
            Platform platform = create();
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(flag));
                // Deleting any leftover flag first ensures testing mode starts off.
                File.Delete(flag);
                apply(platform, gateway.Address);
                // The console is captured only after the first apply, so the checks below see
                // output from the testing period.
                Console.SetOut(output);
                File.WriteAllText(flag, string.Empty);
                Assert.True(TestGateway.Eventually(() => platform.isTestingMode()));
                Assert.All(switches(platform), _ => Assert.True(_.isTesting && _.Settings.isTesting));
                apply(platform, gateway.Address);
                porch(platform).Trigger("test");
                // Each of these entries must appear both on the console and in the shared log file
                // while testing mode is on.
                foreach (string line in new[] { "Platform : ApplyConfigurationItems", "SOLNOTECUnifiProtect::setPrivacyMode", "CPLLCSDKPairedSwitch : Trigger" })
                {
                    Assert.Contains(line, output.ToString());
                    Assert.Contains(line, File.ReadAllText("/user/SOLNOTEC-Logging/SOLNOTEC.log"));
                }

                File.Delete(flag);
                Assert.True(TestGateway.Eventually(() => !platform.isTestingMode()));
                // Lets earlier writes finish before the baseline length is taken. Only output
                // after that point is checked.
                Thread.Sleep(200);
                int length = output.ToString().Length;
                porch(platform).Trigger("test");
                Assert.DoesNotContain("SOLNOTEC", output.ToString().Substring(length));

                platform.Dispose();
                // Dispose clears the camera client's polling field.
                Assert.Null(field(typeof(SOLNOTECUnifiProtect), field(typeof(Platform), platform, "unifiDreamMachine"), "polling"));
                File.WriteAllText(flag, string.Empty);
                // After dispose, the watcher must ignore a new flag file for the full two seconds.
                Thread.Sleep(2000);
                Assert.False(platform.isTestingMode());
            }
            finally
            {
                Console.SetOut(console);
                File.Delete(flag);
                // In the normal path the platform is disposed twice, so a second Dispose must be
                // harmless.
                platform.Dispose();
            }
        }

        [Fact]
        public void ExtensionFollowsLicenceDebugAndAppliedConfiguration()
        {
            using var gateway = TestGateway.Start();
            using Platform platform = create();
            apply(platform, gateway.Address);
            CPLLCSDKPairedSwitch paired = porch(platform);

            // With the licence off a trigger leaves the gateway unchanged. Turning it back on lets
            // the next trigger set privacy.
            paired.onLicenseStateChanged(false);
            paired.Trigger("test");
            Assert.False(hasPrivacy(gateway));
            paired.onLicenseStateChanged(true);
            paired.Trigger("test");
            Assert.True(hasPrivacy(gateway));

            paired.onDebuggingStateChange(true);
            Assert.True(paired.isTesting && paired.Settings.isTesting);

            bool appliedSeen = false;
            // Captures hasApplied at the moment onValuesChanged fires. Applying with an empty step
            // and no values must already mark it true.
            paired.onValuesChanged += _ => appliedSeen = paired.hasApplied;
            paired.ConfigurationController.ApplyConfiguration(ApplyConfigurationAction.Start, string.Empty, new Dictionary<string, DriverEntityValue?>());
            Assert.True(appliedSeen);
        }

        [Fact]
        public void PlatformPairBuildsAWorkingSwitchByName()
        {
            using var gateway = TestGateway.Start();
            using Platform platform = create();
            using SOLNOTECUnifiProtect client = new SOLNOTECUnifiProtect();
            // Links a separate camera client with an empty second argument, giving a camera object
            // to pair on its own.
            Assert.True(client.Link(gateway.Address, string.Empty, TestGateway.User, TestGateway.Password));
            UnifiProtectCamera camera = client.Cameras.Single(_ => _.ID == TestGateway.Porch);

            // The kind "Switch" yields a paired switch named after the camera, and the last
            // argument turns testing on. An unknown kind yields null.
            CPLLCSDKPairedSwitch paired = Assert.IsType<CPLLCSDKPairedSwitch>(PlatformPair.CreatePairedObject("Switch", platform, camera, true));
            Assert.Equal("Front Porch", paired.Name);
            Assert.True(paired.isTesting);
            paired.Trigger("test");
            Assert.True(hasPrivacy(gateway));
            Assert.Null(PlatformPair.CreatePairedObject("Nothing", platform, camera));
        }
    }
}
