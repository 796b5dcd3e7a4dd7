// Stand-in for the host's driver SDK (not rebuilt): the creation arguments, the configuration
// definition the driver fills, the installer's values and the controller the host applies them through.
using Crestron.DeviceDrivers.EntityModel.Data;
using System.Collections.Generic;

namespace Crestron.DeviceDrivers.EntityModel.Data
{
    /// <summary>
    /// A value the installer entered: text, number or flag.
    /// </summary>
    public struct DriverEntityValue
    {
        public DriverEntityValue(string value) : this() => StringValue = value;
        public DriverEntityValue(long value) : this() => LongValue = value;
        public DriverEntityValue(bool value) : this() => BoolValue = value;

        public string StringValue { get; }
        public long? LongValue { get; }
        public bool? BoolValue { get; }

        public override string ToString() => StringValue ?? LongValue?.ToString() ?? BoolValue?.ToString() ?? string.Empty;
    }
}

namespace Crestron.DeviceDrivers.SDK
{
    /// <summary>
    /// What the host hands a driver it creates.
    /// </summary>
    public class DriverControllerCreationArgs { }

    /// <summary>
    /// The host's resources for the driver.
    /// </summary>
    public class DriverImplementationResources { }
}

namespace Crestron.DeviceDrivers.SDK.EntityModel
{
    /// <summary>
    /// One value the installer is asked for.
    /// </summary>
    public class ConfigurationItem
    {
        public string Id { get; set; }
        public string Label { get; set; }
        public string StepId { get; set; }
        public DriverEntityValue? DefaultValue { get; set; }
        public string Example { get; set; }
    }

    /// <summary>
    /// The steps and items the host shows the installer.
    /// </summary>
    public class ConfigurationDefinition
    {
        public List<string> Steps { get; } = new List<string>();
        public List<ConfigurationItem> Items { get; } = new List<ConfigurationItem>();
    }

    public class ConfigurationControllerArgs
    {
        public ConfigurationDefinition Definition { get; } = new ConfigurationDefinition();
    }

    /// <summary>
    /// Errors for the host, by item id.
    /// </summary>
    public class ConfigurationItemErrors : Dictionary<string, string> { }

    public abstract class DataDrivenConfigurationController
    {
        public enum ApplyConfigurationAction { Start, OptionalStepCompleted }

        public delegate ConfigurationItemErrors ApplyItems(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values);

        protected DataDrivenConfigurationController(ConfigurationControllerArgs args) => Args = args;

        public ConfigurationControllerArgs Args { get; }

        /// <summary>
        /// The host applies the installer's values; null means no errors.
        /// </summary>
        public abstract ConfigurationItemErrors ApplyConfiguration(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values);
    }

    public class DelegateDataDrivenConfigurationController : DataDrivenConfigurationController
    {
        private readonly ApplyItems apply;

        /// <summary>
        /// The two further host hooks are optional; the driver hands in none, so the stand-in keeps none.
        /// </summary>
        public DelegateDataDrivenConfigurationController(ConfigurationControllerArgs args, ApplyItems apply, System.Delegate validate, System.Delegate cancel) : base(args)
            => this.apply = apply;

        public override ConfigurationItemErrors ApplyConfiguration(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
            => apply(action, stepId, values);
    }
}
