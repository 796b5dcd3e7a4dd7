using System;
using Crestron.SimplSharp;
using System.Text.RegularExpressions;

namespace SOLNOTEC.License
{
    /// <summary>
    /// Provides consistent operations for driver licensing files and processes
    /// </summary>
    public static class SOLNOTECHomeVersion
    {
        /// <summary>
        /// Debug method used for console messaging. Provides a way to manage these messages externally.
        /// </summary>
        public static Action<string> onConsole;
        /// <summary>
        /// Exception callback
        /// </summary>
        public static Action<string, Exception> onException;

        /// <summary>
        /// General lock
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Major version number parsed from the control system version.
        /// </summary>
        private static Int32 _major;
        /// <summary>
        /// Minor version number parsed from the control system version.
        /// </summary>
        private static Int32 _minor;
        /// <summary>
        /// Build version parsed from the control system command, including decimal separators.
        /// </summary>
        private static string _version = string.Empty;
        /// <summary>
        /// For whatever reason if we have to look more than once for this version...
        /// </summary>
        private static Int32 _attempt = 0;

        /// <summary>
        /// Returns a decimal separated version for the console command for '4/5' series OS
        /// </summary>
        /// <returns></returns>
        public static string version()
        {
            onConsole?.Invoke("SOLNOTECHomeVersion: version");

            // The lock keeps concurrent callers from both querying the console and racing on
            // _attempt.
            lock (_lock)
            {
                // After three failed reads this returns an empty string for the rest of the
                // process.
                _Version();
                return _version;
            }
        }
        
        /// <summary>
        /// Returns whether the control system version is at least the given major and minor version.
        /// Returns 'unknown' if the version could not be read.
        /// </summary>
        /// <param name="major"></param>
        /// <param name="minor"></param>
        /// <param name="unknown"></param>
        /// <returns></returns>
        public static bool atLeast(Int32 major, Int32 minor, bool unknown = false)
        {
            onConsole?.Invoke(string.Format("SOLNOTECHomeVersion: atLeast (Major {0} / Minor {1}", major, minor));

            lock (_lock)
            {
                _Version();

                // An unreadable version returns the caller's default instead of guessing.
                if (_version == string.Empty) { return unknown; }  // Supplied value in parameters
                // Example: a system at 2.5 meets atLeast(2, 4) and atLeast(1, 9), but fails
                // atLeast(2, 6).
                return (_major > major || (_major == major && _minor >= minor));
            }
        }

        /// <summary>
        /// Given a known, good control system, return a decimal separated identified build version.
        /// </summary>
        private static void _Version()
        {
            // A cached success or three failed attempts both skip the console command, which
            // limits retries.
            if (_version != string.Empty || _attempt >= 3) { return; }

            // Counted before the call, so an exception still uses up one attempt.
            _attempt++;
            onConsole?.Invoke(string.Format("SOLNOTECHomeVersion: _Version {0}", _attempt));

            try
            {
                string resultString = string.Empty;
                bool cmdResult = CrestronConsole.SendControlSystemCommand("--version", ref resultString);
                Match versionMatch = _IsOSVersion(resultString);

                onConsole?.Invoke(string.Format("_Version: {0} / result {1}", cmdResult, versionMatch.Success));

                // On a failed match nothing is cached, so a later call retries while attempts
                // remain.
                if (versionMatch.Success == false) { return; }

                // Group 1 is the whole version, group 2 its first number, group 3 the next.
                _major = Int32.Parse(versionMatch.Groups[2].Value);
                _minor = Int32.Parse(versionMatch.Groups[3].Value);
                // Set last, so a parse exception above leaves _version empty and the version still
                // reads as unknown.
                _version = versionMatch.Groups[1].Value;
            }
            catch (Exception e) { onException?.Invoke("SOLNOTECHomeVersion: _Version", e); return; }
        }

        /// <summary>
        /// Looks for your version scheme and parses into parameters for version checking
        /// </summary>
        /// <param name="output"></param>
        /// <returns></returns>
        private static Match _IsOSVersion(string output)
        {
            onConsole?.Invoke(string.Format("_IsOSVersion"));

            Match match = Match.Empty;
            // Tries the OS label first, then the Firmware label; the first match wins.
            foreach (string versionStart in new string[] { @"OS\sVersion:\s", @"Firmware\sVersion:\s" })
            {
                // The pattern is anchored with "$", so the version must end the output; trailing
                // text makes the match fail.
                match = Regex.Match(output ?? string.Empty, versionStart + @"((\d+)\.(\d+)\.\d+)$");
                if (match.Success) { break; }
            }
            // Returns Match.Empty with Success false when neither label matches.
            return match;
        }
    }
}
