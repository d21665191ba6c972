using System;
using System.Threading;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Core
{
    /// <summary>
    /// Runs the callback every interval on the UI thread from Start until Stop. Starting a running
    /// timer does nothing; a timer can be started again after Stop.
    /// </summary>
    public class Timer
    {
        readonly TimeSpan interval;
        readonly Action callback;
        CancellationTokenSource cancellation;

        public Timer(TimeSpan interval, Action callback)
        {
            this.interval = interval;
            this.callback = callback;
        }

        public void Start()
        {
            if (cancellation != null)
                return;

            var token = (cancellation = new CancellationTokenSource()).Token;
            // Each run has its own token, so a Stop followed by a Start never revives the old run.
            Device.StartTimer(interval, () =>
            {
                if (token.IsCancellationRequested)
                    return false;
                callback();
                return !token.IsCancellationRequested;
            });
        }

        public void Stop()
        {
            cancellation?.Cancel();
            cancellation = null;
        }
    }
}
