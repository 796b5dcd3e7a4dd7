// The host's part: creates the driver's Platform, applies the installer's configuration, shows the
// paired switches and triggers the ones named on the command line.
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.SDK.Extensions;
using SOLNOTEC.SDK.Platform;
using SOLNOTEC.SDK.Unifi.Protect.Platform;
using System;
using System.Collections.Generic;
using System.Linq;

// Exits with code 2 when the address, port, username and password are not all given; any further
// arguments are switch names.
if (args.Length < 4)
{
    Console.WriteLine("usage: Example ADDRESS PORT USERNAME PASSWORD [SWITCH NAME ...]");
    return 2;
}

using Platform platform = new Platform(new DriverControllerCreationArgs(), new DriverImplementationResources());
ConfigurationDefinition definition = platform.ConfigurationController.Args.Definition;
Console.WriteLine($"platform {platform.Name} ({platform.Type}); steps: {string.Join(", ", definition.Steps)}");
foreach (ConfigurationItem item in definition.Items)
    Console.WriteLine($"  item {item.Label} (step {item.StepId}) default '{item.DefaultValue}' example '{item.Example}'");

// The keys are the CPLLCIO item ids. long.Parse throws on a port that is not a number.
Dictionary<string, DriverEntityValue?> values = new Dictionary<string, DriverEntityValue?>
{
    [CPLLCIO.AddressId] = new DriverEntityValue(args[0]),
    [CPLLCIO.PortId] = new DriverEntityValue(long.Parse(args[1])),
    [CPLLCIO.UsernameId] = new DriverEntityValue(args[2]),
    [CPLLCIO.PasswordId] = new DriverEntityValue(args[3]),
};
// Applies everything as the first configuration step, so the definition needs at least one step.
ConfigurationItemErrors errors = platform.ConfigurationController.ApplyConfiguration(DataDrivenConfigurationController.ApplyConfigurationAction.Start, definition.Steps[0], values);
// A null result means the apply reported no errors.
foreach (KeyValuePair<string, string> error in errors ?? new ConfigurationItemErrors())
    Console.WriteLine($"  error on item {error.Key}: {error.Value}");

// Takes a snapshot of the switches paired at this point; a switch paired later is not in the list.
List<CPLLCSDKPairedSwitch> switches = platform.getConfiguredDevices().OfType<CPLLCSDKPairedSwitch>().ToList();
void show(string title)
{
    Console.WriteLine($"{title}: {switches.Count} paired switch(es)");
    foreach (CPLLCSDKPairedSwitch pairedSwitch in switches)
        Console.WriteLine($"  switch '{pairedSwitch.Name}' [{pairedSwitch.Label} / {pairedSwitch.Description} / {pairedSwitch.ActionLabel}] {(pairedSwitch.State ? "ON" : "OFF")}{(pairedSwitch.isAvailable ? "" : " (unavailable)")}");
}
show("after configuration");
// Each handler captures its own loop variable, so it reports the switch it was attached to.
foreach (CPLLCSDKPairedSwitch pairedSwitch in switches)
    pairedSwitch.onValuesChanged += _ => Console.WriteLine($"  -> switch '{pairedSwitch.Name}' is now {(pairedSwitch.State ? "ON" : "OFF")}");

foreach (string name in args.Skip(4))
{
    // When several switches share a name, only the first is triggered.
    CPLLCSDKPairedSwitch pairedSwitch = switches.FirstOrDefault(_ => _.Name == name);
    Console.WriteLine($"trigger '{name}'{(pairedSwitch == null ? ": no such switch" : "")}");
    // Trigger toggles the relay and does nothing while the switch is not enabled.
    pairedSwitch?.Trigger("installer");
}
show("after triggers");
// Only configuration errors set the exit code to 1; an unknown switch name does not.
return errors == null ? 0 : 1;
