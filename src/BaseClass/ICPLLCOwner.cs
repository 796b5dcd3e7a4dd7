using System;

namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// The owner an extension gets its polling scheduler and thread-error handler from.
    /// </summary>
    public interface ICPLLCOwner
    {
        SDK.Extension.CPLLCSDKPollingScheduler pollingScheduler();

        Action<string, Exception> onThreadError();
    }
}
