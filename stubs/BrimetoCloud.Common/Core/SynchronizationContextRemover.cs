// Stand-in for the maker's common package (BrimetoCloud.Common), which is not served.
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace BrimetoCloud.Common.Core
{
    /// <summary>
    /// Awaiting a new instance runs the rest of the method with no SynchronizationContext, so a
    /// library's awaits do not resume on the caller's UI thread.
    /// </summary>
    public struct SynchronizationContextRemover : INotifyCompletion
    {
        public bool IsCompleted => SynchronizationContext.Current == null;

        public void OnCompleted(Action continuation)
        {
            var previous = SynchronizationContext.Current;
            try
            {
                SynchronizationContext.SetSynchronizationContext(null);
                continuation();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        public SynchronizationContextRemover GetAwaiter()
        {
            return this;
        }

        public void GetResult()
        {
        }
    }
}
