using System;
using System.IO;

namespace SOLNOTEC.Support
{
	/// <summary>
	/// Appends timestamped lines to /user/SOLNOTEC-Logging/SOLNOTEC.log while started and hands
	/// each message to displayMessage.
	/// </summary>
	public class SOLNOTECLogger
	{
		public Action<string> displayMessage;

		private const string folder = "/user/SOLNOTEC-Logging/";
		private readonly object sync = new object();
		private bool started;

		public void Start() { started = true; }

		public void Stop() { started = false; }

		/// <summary>
		/// Writes nothing while not started; a failed file write is skipped.
		/// </summary>
		public void Log(string message)
		{
			if (!started) { return; }
			lock (sync)
			{
				try
				{
					Directory.CreateDirectory(folder);
					File.AppendAllText(folder + "SOLNOTEC.log", $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}{Environment.NewLine}");
				}
				catch (Exception) { }
			}
			displayMessage?.Invoke(message);
		}
	}
}
