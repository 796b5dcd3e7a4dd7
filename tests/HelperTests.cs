/*
 * Checks two support helpers. The first is the home version reader, which reads the
 * CONTROL_SYSTEM_REPLY environment variable and keeps the first version it finds. The second is
 * the analog value, whose Ramp and Raise publish stepped values through onAnalog in the
 * background.
 */
using SOLNOTEC.License;
using SOLNOTEC.Support;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

namespace SOLNOTEC.Tests
{
    public class HelperTests
    {
        // The version is unknown without a label, then read from the OS label; no asking after that.
        [Fact]
        public void HomeVersionReadsLabelAndCaches()
        {
            try
            {
                Environment.SetEnvironmentVariable("CONTROL_SYSTEM_REPLY", "Build: 12");
                // The reply has no OS Version line, so the last argument becomes the answer: true
                // gives true, false gives false. Nothing is cached from this reply.
                Assert.True(SOLNOTECHomeVersion.atLeast(2, 4, true));
                Assert.False(SOLNOTECHomeVersion.atLeast(2, 4, false));
                Environment.SetEnvironmentVariable("CONTROL_SYSTEM_REPLY", "Control System\r\nOS Version: 2.5.1");
                Assert.Equal("2.5.1", SOLNOTECHomeVersion.version());
                // The reply now says 3.0.0, but the cached 2.5.1 still answers. 2.5.1 passes 2.4
                // and 1.9 and fails 2.6, whereas 3.0.0 would have passed 2.6.
                Environment.SetEnvironmentVariable("CONTROL_SYSTEM_REPLY", "OS Version: 3.0.0");
                Assert.True(SOLNOTECHomeVersion.atLeast(2, 4));
                Assert.False(SOLNOTECHomeVersion.atLeast(2, 6));
                Assert.True(SOLNOTECHomeVersion.atLeast(1, 9));
            }
            finally { Environment.SetEnvironmentVariable("CONTROL_SYSTEM_REPLY", null); }
        }

        // Ramp publishes steps up to the target and stays there.
        [Fact]
        public void RampStopsAtTarget()
        {
            using SOLNOTECAnalog analog = new SOLNOTECAnalog();
            List<ushort> seen = new List<ushort>();
            analog.onAnalog += v => { lock (seen) seen.Add(v); };
            analog.Ramp(50);
            Assert.True(TestGateway.Eventually(() => { lock (seen) return seen.LastOrDefault() == 50; }, 5));
            // The ramp gets extra time after reaching 50. The value must still be 50, and no
            // published step may have gone past it.
            Thread.Sleep(600);
            Assert.Equal(50, analog.uShortValue);
            lock (seen) { Assert.True(seen.Count > 1); Assert.Equal(50, seen.Max()); }
        }

        // Raise steps at once, repeats after startTimer, stops on release; handler faults go to onException.
        [Fact]
        public void RaiseStepsRepeatsAndStops()
        {
            using SOLNOTECAnalog analog = new SOLNOTECAnalog { incrementTimer = 20 };
            List<ushort> seen = new List<ushort>();
            Exception fault = null;
            analog.onException = (a, e) => fault = e;
            analog.onAnalog += v => { lock (seen) seen.Add(v); if (v == 1) throw new InvalidOperationException(); };
            analog.Raise(true);
            // Raise(true) publishes the first step, 1, before it returns, and the repeat has not
            // begun yet. The handler's exception goes to onException rather than to the caller.
            lock (seen) Assert.Equal(new ushort[] { 1 }, seen);
            Assert.IsType<InvalidOperationException>(fault);
            Assert.True(TestGateway.Eventually(() => analog.uShortValue >= 5, 5));
            analog.Raise(false);
            // Once released, the value must stay put for the next 300 ms.
            ushort stopped = analog.uShortValue;
            Thread.Sleep(300);
            Assert.Equal(stopped, analog.uShortValue);
        }
    }
}
