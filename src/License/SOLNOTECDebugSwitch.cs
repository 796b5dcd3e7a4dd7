using Crestron.SimplSharp;
using SOLNOTEC.Support;
using System;
using System.Reflection;

namespace SOLNOTEC.License
{
    /// <summary>
    /// Monitors a debug file on the processor for the program assembly and Managed Modules that are provided. Each of these callbacks are tied
    /// to a single, open SOLNOTECLogger for logging.
    /// </summary>
    public class SOLNOTECDebugSwitch : IDisposable
    {
        /// <summary>
        /// Callback to toggle debugging enable/disable states
        /// </summary>
        public Action<bool> onChanged;
        /// <summary>
        /// Exception callback
        /// </summary>
        public Action<string, Exception> onException;
        /// <summary>
        /// Console messaging callback
        /// </summary>
        public Action<string> onConsole;

        /// <summary>
        /// File logger
        /// </summary>
        private SOLNOTECLogger _logger = new SOLNOTECLogger();
        /// <summary>
        /// Current enable/disabled state of debugging
        /// </summary>
        private bool _debugSwitch = false;
        /// <summary>
        /// Assembly for the compiled driver or program
        /// </summary>
        private Assembly _assembly;
        /// <summary>
        /// If set, writes this string with CrestronConsole for any messages. Appears as an assembly identifier in logging
        /// </summary>
        private string _module = null;
        /// <summary>
        /// When set, debugging is always on and the load message is written to console at start
        /// </summary>
        private bool _debugLoud = false;
        /// <summary>
        /// Files that are monitored for the different programs that are loaded.
        /// This monitors a separate module that has been loaded with the running program
        /// </summary>
        private SOLNOTECFileFlag _debugModule;
        /// <summary>
        /// Second monitored file in the same folder as the module file
        /// </summary>
        private SOLNOTECFileFlag _debugShared;
        /// <summary>
        /// The base driver version, if provided by the SDK
        /// </summary>
        private string _version = "0.0.0";

        /// <summary>
        /// File logger
        /// </summary>
        public SOLNOTECLogger Logger
        { get { return _logger; } }
        /// <summary>
        /// File logger
        /// </summary>
        /// <param name="value"></param>
        private void SetLogger(SOLNOTECLogger value)
        { _logger = value; }

        /// <summary>
        /// Current enable/disabled state of debugging
        /// </summary>
        public bool isOn
        { get { return _debugSwitch; } }
        /// <summary>
        /// Current enable/disabled state of debugging
        /// </summary>
        /// <param name="value"></param>
        private void SetIsOn(bool value)
        { _debugSwitch = value; }

        /// <summary>
        /// Driver version, if matched by the SOLNOTEC SDK
        /// </summary>
        public string driverVersion
        { get { return _version; } }
        /// <summary>
        /// Driver version, if matched by the SOLNOTEC SDK
        /// </summary>
        /// <param name="value"></param>
        private void SetDriverVersion(string value)
        { _version = value; }

        /// <summary>
        /// Construct a object to watch paths and set whether debugging is enable, and optionally specify when a program
        /// has been loaded
        /// </summary>
        /// <param name="assembly">Reflection assembly object to pull from</param>
        /// <param name="module">Identifier used for other management modules, if any</param>
        /// <param name="atStart">TRUE keeps debugging on and writes the load message to console at start</param>
        public SOLNOTECDebugSwitch(Assembly assembly, string module, bool atStart)
        {
            // Construction only stores settings and may start the logger; the file watches are
            // created in Start.
            _assembly = assembly;
            _module = module;
            _debugLoud = atStart;

            // With atStart true debugging is on from the beginning, and ToggleDebug never turns it
            // off because _debugLoud stays true.
            SetIsOn(atStart);

            if (isOn) { StartLogging(); }
        }
        /// <summary>
        /// Stops the monitored files and the logger
        /// </summary>
        public void Dispose()
        {
            onConsole?.Invoke("SOLNOTECDebugSwitch: Dispose");

            // The watches are null if Start was never called, hence the checks.
            if (_debugModule != null) { _debugModule.Dispose(); }
            if (_debugShared != null) { _debugShared.Dispose(); }
            // The logger is stopped even when debugging was never turned on.
            Logger?.Stop();
        }

        /// <summary>
        /// Start
        /// </summary>
        public void Start()
        {
            string assemblyShortName = _assembly.GetName().Name;
            // Start must come before the watches are used. An empty driver version is replaced
            // with "0.0.0" so console lines are never blank.
            SetDriverVersion(SOLNOTECLicenseFiles.driverVersion(_assembly));
            if (driverVersion == string.Empty) { SetDriverVersion("0.0.0"); }    // Bad assembly

            onConsole?.Invoke("SOLNOTECDebugSwitch: Start | " + assemblyShortName);

            // Print to console
            if (_debugLoud) { CrestronConsole.PrintLine(_module + " / " + driverVersion + " / Debug loaded..."); }

            // File monitor for the program module also
            _debugModule = new SOLNOTECFileFlag("/user/SOLNOTEC-Logging/debugging/modules/", assemblyShortName);
            // Two watches are kept: one per assembly name and one shared "all" file that turns on
            // debugging for every module.
            _debugShared = new SOLNOTECFileFlag("/user/SOLNOTEC-Logging/debugging/modules/", "all");
            foreach (SOLNOTECFileFlag flag in new SOLNOTECFileFlag[] { _debugModule, _debugShared })
            {
                // Callbacks are set before Start so that the first change event is not lost.
                flag.onException = this.ForwardException;
                flag.onChanged = this.Debug;
                flag.Start();
            }
        }

        /// <summary>
        /// Logs a message if logging is enabled
        /// </summary>
        /// <param name="message"></param>
        public void Log(string message)
        {
            // Calls the logger even when debugging is off; any filtering is up to SOLNOTECLogger.
            Logger.Log(message);
        }

        /// <summary>
        /// General callback for the debugging toggle
        /// </summary>
        private void ToggleDebug()
        {
            onConsole?.Invoke("Debug/Toggle Debug...");

            // On when forced at start or when either monitored file is set
            Boolean newDebugState = _debugLoud || (_debugModule?.isSet ?? false) || (_debugShared?.isSet ?? false);

            // Returns early on a repeat event so the console line and onChanged fire only on a
            // real change.
            if (newDebugState == isOn) { return; }

            CrestronConsole.PrintLine(_module + " / " + driverVersion + " / Debug set to " + (newDebugState ? "ON" : "OFF"));

            SetIsOn(newDebugState);

            // Turning debugging off does not stop the logger; it only notifies through onChanged.
            if (newDebugState == true)
            {
                StartLogging();
            }

            // Subscribers are told only after isOn has already been updated.
            onChanged?.Invoke(newDebugState);
        }

        /// <summary>
        /// Starts the file logger and routes its display messages to console
        /// </summary>
        private void StartLogging()
        {
            Logger.Start();
            // Does not overwrite a displayMessage set by another caller, so a repeated start does
            // not stack handlers.
            if (Logger.displayMessage == null) { Logger.displayMessage = this.Debug; }
        }

        /// <summary>
        /// Exception callback
        /// </summary>
        /// <param name="message"></param>
        /// <param name="exceptionObject"></param>
        private void ForwardException(string message, Exception exceptionObject)
        {
            onException?.Invoke(message, exceptionObject);
        }

        /// <summary>
        /// Callback for changes of the monitored files. Re-evaluates the debugging state.
        /// </summary>
        /// <param name="debug"></param>
        private void Debug(bool debug)
        {
            // The flag's value is ignored; both files are read again so either one can keep
            // debugging on.
            ToggleDebug();
        }
        /// <summary>
        /// Callback for string message display
        /// </summary>
        /// <param name="message"></param>
        private void Debug(string message)
        {
            // Every line carries the module prefix so the console can tell modules apart.
            CrestronConsole.PrintLine(_module + " / " + message);
        }
    }
}
