using System;
using System.Threading;

namespace SOLNOTEC.Support
{
	/// <summary>
	/// Calls onTimedout every period on a timer thread, one call at a time. After Failed the next
	/// call comes sooner (1, 2, 4... seconds, capped at backoffMaximum) until Succeeded.
	/// </summary>
	public class SOLNOTECPolling : IDisposable
	{
		public Action<string> onConsole;
		public Action<string, Exception> onException;
		public Action onTimedout;

		/// <summary>
		/// Longest delay in seconds after failures.
		/// </summary>
		public int backoffMaximum = 60;

		private readonly object sync = new object();
		private Timer timer;
		private int period;
		private int backoff; // seconds; 0 while not failing

		/// <summary>
		/// Starts calling onTimedout every given seconds.
		/// </summary>
		public void Start(int seconds)
		{
			onConsole?.Invoke($"SOLNOTECPolling::Start:{seconds}");
			lock (sync)
			{
				timer?.Dispose();
				period = seconds;
				backoff = 0;
				timer = new Timer(tick, null, period * 1000L, Timeout.Infinite);
			}
		}

		public void Failed()
		{
			backoff = Math.Min(backoff == 0 ? 1 : backoff * 2, backoffMaximum);
			onConsole?.Invoke($"SOLNOTECPolling::Failed:next={backoff}");
		}

		public void Succeeded()
		{
			onConsole?.Invoke("SOLNOTECPolling::Succeeded");
			backoff = 0;
		}

		/// <summary>
		/// Stops the timer; waits for a running call, so none happens after it returns.
		/// </summary>
		public void Dispose()
		{
			onConsole?.Invoke("SOLNOTECPolling::Dispose");
			lock (sync)
			{
				timer?.Dispose();
				timer = null;
			}
		}

		private void tick(object state)
		{
			lock (sync)
			{
				if (timer == null) { return; }
				try { onTimedout?.Invoke(); }
				catch (Exception ex) { onException?.Invoke("SOLNOTECPolling::tick", ex); }
				timer?.Change((backoff > 0 ? backoff : period) * 1000L, Timeout.Infinite);
			}
		}
	}
}
