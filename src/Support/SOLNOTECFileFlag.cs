using System;
using System.IO;
using System.Threading;

namespace SOLNOTEC.Support
{
	/// <summary>
	/// A flag that is set while the file folder/name exists. After Start, each change is reported
	/// through onChanged, checked once a second; the state before Start counts as not set.
	/// </summary>
	public class SOLNOTECFileFlag : IDisposable
	{
		public Action<bool> onChanged;
		public Action<string, Exception> onException;

		private readonly string path;
		private readonly object sync = new object();
		private Timer timer;
		private bool reported;

		public SOLNOTECFileFlag(string folder, string name)
		{
			path = Path.Combine(folder ?? string.Empty, name ?? string.Empty);
		}

		/// <summary>
		/// True while the file exists.
		/// </summary>
		public bool isSet => File.Exists(path);

		public void Start()
		{
			lock (sync)
			{
				timer?.Dispose();
				reported = false;
				timer = new Timer(check, null, 0, 1000);
			}
		}

		public void Dispose()
		{
			lock (sync)
			{
				timer?.Dispose();
				timer = null;
			}
		}

		private void check(object state)
		{
			// A check still running (or a Dispose) makes this one skip.
			if (!Monitor.TryEnter(sync)) { return; }
			try
			{
				if (timer == null || isSet == reported) { return; }
				reported = !reported;
				onChanged?.Invoke(reported);
			}
			catch (Exception ex) { onException?.Invoke("SOLNOTECFileFlag::check:" + path, ex); }
			finally { Monitor.Exit(sync); }
		}
	}
}
