using Newtonsoft.Json.Linq;
using SOLNOTEC.Devices;
using SOLNOTEC.Support;
using Stubs.Gateway;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Xunit;
using static SOLNOTEC.Tests.TestGateway;

namespace SOLNOTEC.Tests
{
    public class GatewayClientTests
    {
        /// <summary>
        /// Only a prefix; object ids are this plus three digits, e.g. Id + "301" for a live view
        /// and Id + "202" for a viewer.
        /// </summary>
        private const string Id = "64f1a0c2e01b7d3a90000";

        /// <summary>
        /// Every callback is recorded as a string in call order, so tests can compare the exact
        /// sequence of events.
        /// </summary>
        private static List<string> hook(SOLNOTECUnifiProtect p)
        {
            var e = new List<string>();
            p.onAdd = d => e.Add("add " + d.ID);
            p.onUpdate = d => e.Add("update " + d.ID);
            p.onError = _ => e.Add("error");
            p.onException = (s, x) => e.Add("exception " + s);
            p.onInvalidIP = () => e.Add("ip");
            p.onInvalidConnection = () => e.Add("connection");
            p.onInvalidLogin = () => e.Add("login");
            p.onInvalidToken = () => e.Add("token");
            p.onInvalidUri = () => e.Add("uri");
            return e;
        }

        /// <summary>
        /// The link must succeed. Its events are cleared so each test sees only what happens
        /// afterwards.
        /// </summary>
        private static SOLNOTECUnifiProtect link(GatewayServer g, bool login, out List<string> e)
        {
            var p = new SOLNOTECUnifiProtect();
            e = hook(p);
            Assert.True(login ? p.Link(g.Address, "", User, Password) : p.Link(g.Address, Key));
            e.Clear();
            return p;
        }

        private static IEnumerable<string> updates(List<string> e) => e.Where(_ => _.StartsWith("update"));

        [Fact] // login link loads cameras from the raw JSON; bad password, no gateway, empty address fail
        public void LoginLinkLoadsCamerasAndReportsFailures()
        {
            using var g = Start();
            using (var p = new SOLNOTECUnifiProtect())
            {
                var e = hook(p);
                Assert.True(p.Link(g.Address, "", User, Password));
                Assert.Equal(new[] { Porch + "|Front Porch|Model-P1|CONNECTED|True|False", Garage + "|Garage Side|Model-B2|DISCONNECTED|False|False", Yard + "|Back Yard|Model-T3|CONNECTED|True|True" },
                    p.Cameras.Select(c => $"{c.ID}|{c.Name}|{c.Model}|{c.State}|{c.isAvailable}|{c.isOn}"));
                Assert.Equal(new[] { "add " + Porch, "add " + Garage, "add " + Yard }, e);
            }
            // Each failure maps to one callback: wrong password gives "login", a port nobody
            // listens on gives "connection", an empty address gives "uri". In every case no
            // cameras are loaded.
            foreach (var (address, password, fault) in new[] { (g.Address, "wrong", "login"), ("127.0.0.1:" + FreePort(), Password, "connection"), ("", Password, "uri") })
            {
                using var p = new SOLNOTECUnifiProtect();
                var e = hook(p);
                Assert.False(p.Link(address, "", User, password));
                Assert.Contains(fault, e);
                Assert.Empty(p.Cameras);
            }
        }

        [Fact] // login privacy adds/removes the "Privacy" zone, mutes and restores the mic, twice-on keeps the volume
        public void LoginPrivacyTogglesZoneAndMic()
        {
            using var g = Start();
            using var p = link(g, true, out var e);
            var porch = p.Cameras.Single(_ => _.ID == Porch);
            // Closing twice must add the zone only once. It must also keep the saved mic volume:
            // the restore below expects 80, not 0. Both calls still raise an update.
            porch.setClose();
            porch.setClose();
            var raw = g.Find("cameras", Porch);
            Assert.Single(raw["privacyZones"], z => (string)z["name"] == "Privacy");
            Assert.Equal(0, (int)raw["micVolume"]);
            Assert.True(porch.isOn);
            Assert.Equal(new[] { "update " + Porch, "update " + Porch }, e);
            porch.setOpen();
            raw = g.Find("cameras", Porch);
            Assert.Empty(raw["privacyZones"]);
            Assert.Equal(80, (int)raw["micVolume"]);
            Assert.False(porch.isOn);
            porch.setToggle();
            Assert.True(porch.isOn);
            // After a close/open cycle by toggle, the volume is back at 80.
            porch.setToggle();
            Assert.False(porch.isOn);
            Assert.Equal(80, (int)g.Find("cameras", Porch)["micVolume"]);
        }

        [Fact] // API-key link loads viewers, one-slot live views by name, cameras; a wrong key is an invalid token
        public void ApiKeyLinkLoadsViewersLiveViewsAndCameras()
        {
            using var g = Start();
            using (var p = new SOLNOTECUnifiProtect())
            {
                var e = hook(p);
                Assert.True(p.Link(g.Address, Key));
                // A viewer without a live view gets an empty string, not null, and a stream limit
                // of 0.
                Assert.Equal(new[] { Id + "201|Kitchen Display|" + Id + "301|4", Id + "202|Office Display||0" },
                    p.Viewers.Select(v => $"{v.id}|{v.name}|{v.liveView}|{v.streamLimit}"));
                Assert.Equal("", p.Viewers[1].liveView);
                // Listed by name rather than by id, as "id,name,camera". 303 is missing here, as
                // only one-slot views are listed.
                Assert.Equal(new[] { Id + "302,Garden Cycle," + Yard, Id + "301,Porch Only," + Porch }, p.LiveViews.Select(_ => _.ToString()));
                Assert.Equal(new[] { Porch + "True", Garage + "False", Yard + "True" }, p.Cameras.Select(c => c.ID + c.isAvailable));
                Assert.Equal(new[] { "add " + Porch, "add " + Garage, "add " + Yard }, e);
            }
            using var q = new SOLNOTECUnifiProtect();
            var f = hook(q);
            Assert.False(q.Link(g.Address, "wrong"));
            Assert.Contains("token", f);
            Assert.Empty(q.Cameras);
        }

        [Fact] // picks fall back and wrap (also from a stale index); a set live view lands on the gateway, a refused one does not
        public void LiveViewsPickAndSet()
        {
            using var g = Start();
            var twoSlots = new JObject { { "slots", JArray.Parse("[{cameras:['" + Porch + "']},{cameras:['" + Yard + "']}]") } };
            // Reducing 303 to one slot before linking puts "All Around" into the list, which gives
            // three views to pick from.
            g.Patch("liveviews", Id + "303", new JObject { { "slots", JArray.Parse("[{cameras:['" + Garage + "']}]") } });
            using var p = link(g, false, out var e);
            Assert.Equal(new[] { "All Around", "Garden Cycle", "Porch Only" }, p.LiveViews.Select(_ => _.name));
            // Out-of-range indexes, above or below, fall back to the first view.
            Assert.Equal("All Around", p.pickView(7).name);
            Assert.Equal("All Around", p.pickView(-1).name);
            Assert.Equal("Porch Only", p.pickView(2).name);
            // Next from the last view wraps to the first, and previous from the first wraps to the
            // last.
            Assert.Equal("All Around", p.pickNextView().name);
            Assert.Equal("Porch Only", p.pickPreviousView().name);
            Assert.Equal("Garden Cycle", p.pickPreviousView().name);

            var view = p.pickView(2);
            var office = p.Viewers[1];
            Assert.True(p.setProtectLiveView(office, view));
            Assert.Equal(Id + "301", (string)g.Find("viewers", Id + "202")["liveview"]);
            Assert.Equal(Id + "301", office.liveView);
            Assert.DoesNotContain(e, _ => _.StartsWith("exception"));
            e.Clear();
            // A viewer id the gateway does not know is refused. The local liveView stays as it
            // was, and only onInvalidIP fires.
            var ghost = new SOLNOTECUnifiViewer { id = "unknown", name = "Ghost", liveView = "old" };
            Assert.False(p.setProtectLiveView(ghost, view));
            Assert.Equal("old", ghost.liveView);
            Assert.Equal(new[] { "ip" }, e);

            // With 301 and 303 now two-slot, a reload leaves only Garden Cycle. The remembered
            // index is stale, yet previous still returns a valid view.
            g.Patch("liveviews", Id + "301", twoSlots);
            g.Patch("liveviews", Id + "303", twoSlots);
            Assert.True(p.getProtectLiveViews());
            Assert.Equal("Garden Cycle", p.pickPreviousView().name);
        }

        [Fact] // API-key privacy patches the gateway; alarms report unknown ids; login mode refuses API-only calls
        public void ApiPrivacyAlarmsAndLoginRefusals()
        {
            using var g = Start();
            using (var p = link(g, false, out var e))
            {
                var porch = p.Cameras[0];
                Assert.True(p.setPrivacyMode(porch, true));
                Assert.Contains(g.Find("cameras", Porch)["privacyZones"], z => (bool)z["enabled"]);
                Assert.True(porch.isOn);
                // A known alarm id succeeds without raising any callback, so the event list still
                // holds only the privacy update.
                Assert.True(p.triggerAlarm(Id + "501"));
                Assert.Equal(new[] { "update " + Porch }, e);
                Assert.False(p.triggerAlarm("unknown"));
                Assert.Equal(new[] { "update " + Porch, "ip" }, e);
            }
            // A login-mode client refuses API-key-only calls. Each refusal raises onError once.
            using var q = link(g, true, out var f);
            Assert.False(q.getProtectViewers());
            Assert.False(q.triggerAlarm(Id + "501"));
            Assert.Equal(new[] { "error", "error" }, f);
        }

        [Fact] // a poll reports only the camera the gateway changed, in both modes
        public void PollReportsOnlyChangedCamera()
        {
            using var g = Start();
            foreach (bool login in new[] { false, true })
            {
                using var p = link(g, login, out var e);
                // The name includes the mode, so each pass makes a change the other pass did not.
                g.Patch("cameras", Garage, new JObject { { "name", "Shed " + login } });
                Assert.True(p.getProtectCameras());
                Assert.Equal(new[] { "update " + Garage }, e);
                Assert.Equal("Shed " + login, p.Cameras[1].Name);
            }
        }

        [Fact] // failed polls mark available cameras unavailable once; a later poll logs in again and restores them
        public void FailedPollMarksCamerasUnavailableOnce()
        {
            using var g = Start();
            using var p = link(g, true, out var e);
            // onPoll is private and reached by name; renaming it breaks this test.
            var poll = typeof(SOLNOTECUnifiProtect).GetMethod("onPoll", BindingFlags.NonPublic | BindingFlags.Instance);
            // Stopping the gateway makes every poll fail.
            g.Dispose();
            poll.Invoke(p, null);
            // Only cameras that were available (Porch, Yard) get an update; Garage was already
            // unavailable.
            Assert.Equal(new[] { "update " + Porch, "update " + Yard }, updates(e));
            Assert.All(p.Cameras, c => Assert.False(c.isAvailable));
            e.Clear();
            // A second failed poll changes nothing, so no updates are raised.
            poll.Invoke(p, null);
            Assert.Empty(updates(e));
            // Same port, so the client reaches the new gateway without relinking.
            using var h = Start(g.Port);
            poll.Invoke(p, null);
            Assert.Equal(new[] { "update " + Porch, "update " + Yard }, updates(e));
            // Garage stays unavailable because the gateway still reports it disconnected.
            Assert.Equal(new[] { true, false, true }, p.Cameras.Select(_ => _.isAvailable));
        }

        [Fact] // Failed doubles the delay up to backoffMaximum; Succeeded returns to the period
        public void PollingBacksOffAndRecovers()
        {
            var times = new List<double>();
            var clock = Stopwatch.StartNew();
            using var polling = new SOLNOTECPolling { backoffMaximum = 2 };
            polling.onTimedout = () =>
            {
                times.Add(clock.Elapsed.TotalSeconds);
                // The first timeout fails again and every later one succeeds.
                if (times.Count == 1) { polling.Failed(); } else { polling.Succeeded(); }
            };
            // Period of 1 s. Failed is called twice before the first timeout and once at it.
            // Doubling would exceed the cap of 2, so the second gap stays near 2 s, and Succeeded
            // brings the third back to about 1 s. The ranges allow for timer jitter.
            polling.Start(1);
            polling.Failed();
            polling.Failed();
            Assert.True(Eventually(() => times.Count >= 3, 20));
            // Stopped before the asserts so the callback adds no more times.
            polling.Dispose();
            Assert.InRange(times[1] - times[0], 1.8, 3.5);
            Assert.InRange(times[2] - times[1], 0.8, 1.7);
        }
    }
}
