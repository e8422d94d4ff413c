using System;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Threading;
using postit.abcc;
using postit.local;

namespace postit.applicationdata
{
    /// <summary>
    ///     Works much like a Stopwatch but lets you specify a timeout.
    /// </summary>
    public class TimedOperation
    {
        /// <summary>
        ///     The timer that keeps track of timeouts.
        /// </summary>
        private Timer timeoutTimer;

        /// <summary>
        ///     The stop watch that keeps track of the current duration.
        /// </summary>
        private readonly Stopwatch durationTimer;

        /// <summary>
        ///     Gets the number of times the timer has run.
        /// </summary>
        public ulong Count { get; private set; }
        
        /// <summary>
        ///     Gets the timeout.
        /// </summary>
        public Int32 Timeout { get; private set; }
        
        /// <summary>
        ///     Gets a value indicating whether the timer has timed out.
        /// </summary>
        public bool TimedOut { get; private set; }

        /// <summary>
        ///     Gets a value indicating whether the timer is running.
        /// </summary>
        public bool IsRunning {
            get { return durationTimer.IsRunning; }
        }

        /// <summary>
        ///     Gets the total elapsed time for the current instance, in milliseconds.
        /// </summary>
        public long ElapsedMilliseconds {
            get { return durationTimer.ElapsedMilliseconds; }
        }

        /// <summary>
        ///     Occurs when the timer times out.
        /// </summary>
        public event EventHandler<OperationTimedOutEventArgs> OperationTimedOut;

        /// <summary>
        ///     Raises the <see cref="OperationTimedOut" /> event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnOperationTimedOut(OperationTimedOutEventArgs e) {
            var handler = OperationTimedOut;
            if (handler != null) {
                handler(this, e);
            }
        }

        public class OperationTimedOutEventArgs : EventArgs
        {
            public Int32 Timeout { get; set; }

            public OperationTimedOutEventArgs(Int32 timeout) {
                Timeout = timeout;
            }
        }

        /// <summary>
        /// A timeout of zero or less means Start never arms the timeout timer. The timer then only
        /// measures time and never raises OperationTimedOut.
        /// </summary>
        public TimedOperation(Int32 timeout = 0) {
            Count = 0;
            Timeout = timeout;
            durationTimer = new Stopwatch();
            timeoutTimer = null;
        }

        /// <summary>
        ///     Starts the timer.
        /// </summary>
        public void Start() {
            // Calling Start while the timer is running has no effect. It neither clears TimedOut
            // nor re-arms the timeout.
            if(!IsRunning)
            {
                durationTimer.Start();
                TimedOut = false;
                if(Timeout > 0)
                {
                    // This is a one-shot timer, since the period is Infinite. The callback runs on
                    // a thread-pool thread, so OperationTimedOut handlers do not run on the
                    // caller's thread.
                    Timer timer = null;
                    timer = new Timer(delegate {
                                                           TimedOut = true;
                                                           var e = new OperationTimedOutEventArgs(Timeout);
                                                           OnOperationTimedOut(e);
                                                           // The callback disposes its own timer, not the one
                                                           // a Restart in the meantime put in the field.
                                                           timer.Dispose();
                                                       }, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                    timeoutTimer = timer;
                    // Armed only once both are assigned, so even a very short timeout finds them.
                    timer.Change(Timeout, System.Threading.Timeout.Infinite);
                }
            }
        }

        /// <summary>
        ///     Stops the timer.
        /// </summary>
        public void Stop()
        {
            if (IsRunning)
            {
                // Count is incremented only when a running timer stops, so repeated Stop calls do
                // not inflate it.
                ++Count;
                durationTimer.Stop();
            }
            // The timeout timer is disposed even when the stopwatch is not running. The field is
            // never cleared, so a second Stop disposes the same timer again.
            if (timeoutTimer != null)
            {
                timeoutTimer.Dispose();
            }
        }

        /// <summary>
        ///     Resets the timer.
        /// </summary>
        public void Reset() {
            // Reset stops the timer first, so a finished run is still counted before the elapsed
            // time is cleared.
            Stop();
            durationTimer.Reset();
            TimedOut = false;
        }

        /// <summary>
        ///     Restarts the timer.
        /// </summary>
        public void Restart()
        {
            Reset();
            Start();
        }
    }
}
