using AI.Strings;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLNOTEC.SDK.Platform
{
    /// <summary>
    /// The platform's transport resource: the configuration the installer is asked for, and the
    /// values the installer applied.
    /// </summary>
    public class CPLLCIO
    {
        /// <summary>
        /// Ids of the connection items, the same ids the platform reads the values under.
        /// </summary>
        public static readonly string AddressId = ai.hq(1788243492), PortId = ai.hq(1788243945), UsernameId = ai.hq(1788243900), PasswordId = ai.hq(1788243838);

        private readonly IDictionary<string, CPLLCSDKBuffer> buffers;

        public CPLLCIO(IDictionary<string, CPLLCSDKBuffer> buffers, Queue<string> queues)
        {
            this.buffers = buffers;
            Queues = queues;
        }

        public Action<string> onConsole;
        public Action<string, Exception> onException;

        /// <summary>
        /// Messages waiting for the transport; nothing in this driver queues any.
        /// </summary>
        public Queue<string> Queues { get; }

        public ConfigurationControllerArgs Args { get; } = new ConfigurationControllerArgs();

        public DataDrivenConfigurationController ConfigurationController { get; set; }

        /// <summary>
        /// Defines the connection items with their defaults.
        /// </summary>
        public void establishIP(string host, int port, string username, string password)
        {
            onConsole?.Invoke("CPLLCIO : establishIP");
            add(AddressId, new DriverEntityValue(host));
            add(PortId, new DriverEntityValue((long)port));
            add(UsernameId, new DriverEntityValue(username));
            add(PasswordId, new DriverEntityValue(password));
        }

        private void add(string id, DriverEntityValue value) => Args.Definition.Items.Add(new ConfigurationItem { Id = id, DefaultValue = value });

        /// <summary>
        /// Adds a step holding the items that have none yet.
        /// </summary>
        public void addStep(string id)
        {
            onConsole?.Invoke("CPLLCIO : addStep - " + id);
            Args.Definition.Steps.Add(id);
            foreach (ConfigurationItem item in Args.Definition.Items.Where(_ => _.StepId == null)) item.StepId = id;
        }

        /// <summary>
        /// The example address shown to the installer; nothing connects to it.
        /// </summary>
        public void addExampleAddress(string url)
        {
            foreach (ConfigurationItem item in Args.Definition.Items.Where(_ => _.Id == AddressId)) item.Example = url;
        }

        /// <summary>
        /// Completes the items for the host: an item without a label is shown under its id.
        /// </summary>
        public static void fillIn(List<ConfigurationItem> items)
        {
            foreach (ConfigurationItem item in items) item.Label ??= item.Id;
        }

        /// <summary>
        /// The applied value as text; null when none was applied.
        /// </summary>
        public string getString(string key) => buffers.TryGetValue(key, out CPLLCSDKBuffer buffer) ? buffer.Value?.ToString() : null;

        /// <summary>
        /// The applied value as a number; 0 when none was applied.
        /// </summary>
        public long getLong(string key) => long.TryParse(getString(key), out long value) ? value : 0;
    }
}
