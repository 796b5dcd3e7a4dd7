/*
 * Builds a driver platform that links to a Unifi Protect controller object and turns each camera
 * it reports into a paired switch. The constructor first sets up the transport resource and
 * configuration controller, then wires the controller object's callbacks to platform handlers.
 * When configuration is applied, a link attempt runs at start or after certain optional steps, but
 * only while no devices are configured and only on the first pass or after a connection setting
 * changed. Once linked, the controller object reports devices through add, which wraps cameras in
 * switches.
 */
using AI.Strings;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;
using SOLNOTEC.SDK.Platform;
using SOLNOTEC.SDK.Extensions;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using System;
using System.Collections.Generic;
using System.Linq;
using static Crestron.DeviceDrivers.SDK.EntityModel.DataDrivenConfigurationController;

namespace SOLNOTEC.SDK.Unifi.Protect.Platform
{

    /// <summary>
    /// This is one platform async that controls and monitors the Unifi Dream Machine Pro (UDM) device.
    /// It will automatically add cameras found within the UDM and create a non-required Camera Switch.
    /// </summary>
    public class Platform : CPLLCSDKPlatform
    {
        /// <summary>
        /// Static template device handed to the base constructor; its URL is also set as the
        /// transport's example address.
        /// </summary>
        private static BaseClass.SOLNOTECBaseDevice device = new BaseClass.SOLNOTECBaseDevice()
        {
            Name = "Unifi Dream Machine",
            URL = "192.168.1.1"
        };

        /// <summary>
        /// Shared controller object used by setup, linking, debug handling and disposal; linkDevice
        /// calls its Link under _sync.
        /// </summary>
        private readonly SOLNOTECUnifiProtect unifiDreamMachine = new SOLNOTECUnifiProtect();
        /// <summary>
        /// Becomes true after the first link attempt, so later apply passes relink only when a
        /// connection setting has changed.
        /// </summary>
        bool firstTime = false;
        private readonly object _sync = new object();

        /// <summary>
        /// This will create a platform async device that is seen within the symbol tree of the project.
        /// </summary>
        public Platform(DriverControllerCreationArgs args, DriverImplementationResources resources)
                : base(args, resources, device, "SOLNOTEC.SDK.Unifi.Protect", "Unifi Dream Machine")
        {
            // Setup failures are routed to onException, so the constructor does not throw.
            try
            {
                establishUnifiDreamMachine();
                establishBuffers();
            }
            catch (Exception ex)
            {
                onException("Platform : Constructor", ex);
            }
        }

        /// <summary>
        /// Managed Dispose of the drivers resources to perform sockets, device and polling cleanup.
        /// </summary>
        public override void Dispose()
        {
            onConsole?.Invoke("Platform : Dispose");
            unifiDreamMachine.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Handles switch into debug mode via both device and configuration choice changes.
        /// </summary>
        protected override void handleDebug()
        {
            onConsole?.Invoke("Platform : handleDebug");

            // Base debug handling runs first, then the controller object is handed the platform's
            // current onConsole.
            base.handleDebug();
            unifiDreamMachine.setConsole(onConsole);
        }

        #region Platform + API

        private void establishUnifiDreamMachine()
        {
            onConsole?.Invoke("Platform : establishUnifiDreamMachine");

            // Transport is built over the platform's buffers and queues; console output is wired
            // only in testing mode, while exceptions are always forwarded.
            setTransportResource(new CPLLCIO(getBuffers(), getQueues()));
            if (isTestingMode())
            {
                getTransportResource().onConsole = toConsole;
            }

            getTransportResource().onException = onException;
            // Starts with an empty address and credentials on port 443, the port linkDevice treats
            // as default and leaves out of the URL.
            getTransportResource().establishIP("", 443, string.Empty, string.Empty);
            getTransportResource().addStep(ai.hq(1788221987));
            getTransportResource().addExampleAddress(device.URL);

            // Definition items are filled in before the controller is created from the same Args,
            // and the transport holds that same controller.
            CPLLCIO.fillIn(getTransportResource().Args.Definition.Items);
            ConfigurationController = new DelegateDataDrivenConfigurationController(getTransportResource().Args, ApplyConfigurationItems, null, null);
            getTransportResource().ConfigurationController = ConfigurationController;
        }

        /// <summary>
        /// Subscribe to the device events being triggered by the PIP.
        /// </summary>
        private void establishBuffers()
        {
            onConsole?.Invoke("Platform : establishBuffers");

            unifiDreamMachine.setConsole(onConsole);
            unifiDreamMachine.onException = onException;
            unifiDreamMachine.onError = onError;
            // Three address and connection failure kinds all report through invalidIPAddress.
            unifiDreamMachine.onInvalidUri = invalidIPAddress;
            unifiDreamMachine.onInvalidIP = invalidIPAddress;
            unifiDreamMachine.onInvalidConnection = invalidIPAddress;
            // This handler stays in place only until linkDevice swaps in its local login callback.
            unifiDreamMachine.onInvalidLogin = invalidUsernamePassword;
            unifiDreamMachine.onAdd = add;
            unifiDreamMachine.onUpdate = onUpdate;
        }

        #endregion

        #region Overridden SDK Base Contracts

        protected override ConfigurationItemErrors ApplyConfigurationItems(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            onConsole?.Invoke(string.Format("Platform : ApplyConfigurationItems - type: {0}, action - {1}, stepId - {2}", "SOLNOTEC.SDK.Unifi.Protect", action, stepId));

            try
            {
                // This step returns null at once, skipping base processing and any link attempt.
                if (stepId == ai.hq(1788218386))
                    return null;

                base.ApplyConfigurationItems(action, stepId, values);

                // Example: a Start action with zero configured devices and firstTime false links;
                // a later Start with no changed connection field is skipped.
                if ((action == ApplyConfigurationAction.Start || (action == ApplyConfigurationAction.OptionalStepCompleted && (stepId == ai.hq(1788221987) || stepId == ai.hq(1788243518)))) && getConfiguredDevices().Count == 0)
                {
                    if (!firstTime || isUpdateTime())
                    {
                        firstTime = true;
                        linkDevice();
                    }
                }
            }
            catch (Exception ex)
            {
                onException("Platform : ApplyConfigurationItems", ex);
            }

            // The result comes from handleApplyConfigurationItemsReturn even after a caught
            // exception.
            return handleApplyConfigurationItemsReturn();
        }

        private bool isUpdateTime()
        {
            onConsole?.Invoke("Platform : isUpdateTime");

            // True when any of the four connection fields has a buffer marked Changed; ids missing
            // from the buffers count as unchanged.
            var connectionIds = new[] { CPLLCIO.AddressId, CPLLCIO.PortId, CPLLCIO.UsernameId, CPLLCIO.PasswordId };
            return connectionIds.Any(item => changed(item));
        }

        private void linkDevice()
        {
            onConsole?.Invoke("Platform : linkDevice");

            try
            {
                // build primary credentials
                string url = (getTransportResource().getString(CPLLCIO.AddressId) ?? string.Empty).Trim();
                int port = (int)getTransportResource().getLong(CPLLCIO.PortId);               
                string username = (getTransportResource().getString(CPLLCIO.UsernameId) ?? string.Empty).Trim();
                string password = getTransportResource().getString(CPLLCIO.PasswordId) ?? string.Empty;

                // An empty address or username ends the attempt without linking, while an empty
                // password is allowed.
                if (url == string.Empty || username == string.Empty) return;

                // build url string
                string newUrl =
                    (port == 443 || port <= 0) ?
                        url :
                        string.Format(ai.hq(1788234236), url, port);

                // Port 443 or a non-positive port uses the bare address; any other port is
                // combined with the address through a format string. This flag is set only by the
                // login callback below.
                bool hasFailedLoginAttempted = false;
                void invalidLogin()
                {
                    hasFailedLoginAttempted = true;    
                    invalidUsernamePassword();
                }

                // Replaces the handler set in establishBuffers, so a login rejection during Link
                // stops retries.
                unifiDreamMachine.onInvalidLogin = invalidLogin;

                bool linked;
                lock (_sync)
                {
                    linked = unifiDreamMachine.Link(newUrl, string.Empty, username, password);
                }

                // A failed link with no login rejection schedules linkDevice again through
                // linkAgain; a rejected login ends the attempt with linkDone.
                if (!linked)
                {
                    if (!hasFailedLoginAttempted)
                        linkAgain(linkDevice);                    
                    else linkDone();
                }
                else
                {
                    // On success, linkDone runs, the controller object is logged, then onEnd is
                    // called.
                    linkDone();
                    onConsole?.Invoke(string.Format("{0} : {1}", ai.hq(1788306361), unifiDreamMachine));
                    onEnd();
                }
            }
            catch (Exception ex)
            {
                onException("Platform : linkDevice", ex);
            }
        }

        #endregion

        #region SOLNOTECUnifiProtect + CPLLCSDKPlatform Add / Split + Triggered Events

        /// <summary>
        /// Handle the split of the device into multiple class objects as this is specific and to the platform itself.
        /// </summary>
        /// <param name="device"></param>
        private void add(SOLNOTEC.BaseClass.SOLNOTECBaseDevice device)
        {
            onConsole?.Invoke("Platform : add - " + device.ID + " - " + device.Name);

            try
            {
                var camera = device as UnifiProtectCamera;
                // Devices that are not cameras, and cameras for which filterPairedDevice returns
                // true, are ignored.
                if (camera == null || filterPairedDevice(camera)) return;

                // Camera polling is turned off before the camera is wrapped in its own new switch,
                // which is registered under the switch's UxCategory.
                camera.hasPolling = false;
                CPLLCSDKPairedSwitch pairedSwitch = new CPLLCSDKPairedSwitch(this, camera, isTestingMode(), "Enable Rapid Sensitivity In Track Mode", "Enable Rapid Sensitivity Traking", "Toggle Rapid Sensitivity Tracking"); // each camera gets it's own instance
                establishPairedDevice(pairedSwitch, camera, pairedSwitch.UxCategory);
            }
            catch (Exception ex)
            {
                onException("Platform : add", ex);
            }
        }

        /// <summary>
        /// Checks whether the given configuration property has changed.
        /// </summary>
        private bool changed(string property)
            => getBuffers().ContainsKey(property) &&
               getBuffers()[property].Changed;

        #endregion
    }
}
