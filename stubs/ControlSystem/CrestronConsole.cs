// Stand-in for the control system's console (part of the host's SDK, not rebuilt): lines go to
// standard output, and the reply to a control-system command is what the environment variable
// CONTROL_SYSTEM_REPLY holds (unset: the command fails with an empty reply).
using System;

namespace Crestron.SimplSharp
{
    public static class CrestronConsole
    {
        public static void PrintLine(string message) => Console.WriteLine(message);

        public static bool SendControlSystemCommand(string command, ref string reply)
        {
            reply = Environment.GetEnvironmentVariable("CONTROL_SYSTEM_REPLY") ?? string.Empty;
            return reply != string.Empty;
        }
    }
}
