using System;
using System.Collections.Generic;
using System.Threading;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// Polling shared by a platform and its extensions; each poll runs under a scope that stops it.
    /// </summary>
    public class CPLLCSDKPollingScheduler
    {
        private readonly List<KeyValuePair<object, Timer>> polls = new List<KeyValuePair<object, Timer>>();

        /// <summary>
        /// Calls poll every given seconds; an exception goes to onThreadError.
        /// </summary>
        public void Start(object scope, int seconds, Action poll, Action<string, Exception> onThreadError)
        {
            TimeSpan period = TimeSpan.FromSeconds(seconds);
            Timer timer = new Timer(_ =>
            {
                try { poll(); }
                catch (Exception ex) { onThreadError?.Invoke("CPLLCSDKPollingScheduler : poll", ex); }
            }, null, period, period);
            lock (polls) polls.Add(new KeyValuePair<object, Timer>(scope, timer));
        }

        public void Stop(object scope)
        {
            lock (polls)
            {
                foreach (KeyValuePair<object, Timer> poll in polls) if (poll.Key == scope) poll.Value.Dispose();
                polls.RemoveAll(_ => _.Key == scope);
            }
        }
    }
}
