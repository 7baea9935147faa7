/*
 * Provides a one-shot timeout flag. Start clears HasTimedout and starts a System.Timers.Timer;
 * when it elapses, OnTimedoutEvent sets the flag, which callers poll. Stop halts the countdown but
 * leaves the flag as it is.
 */
using System;
using System.Timers;

namespace IXRIFEN.CommComponent
{
    public class CommunicationTimer : IDisposable
    {
        private Timer timer;

        public CommunicationTimer(int timeout = 1000)
        {
            timer = new Timer();

            HasTimedout = false;
            // AutoReset false makes the timer fire at most once for each Start.
            timer.AutoReset = false;
            timer.Enabled = false;
            timer.Interval = timeout;   //In ms

            timer.Elapsed += OnTimedoutEvent;
        }

        public bool HasTimedout { get; private set; }

        /// <summary>
        /// Called on Timer time out event
        /// </summary>
        public void OnTimedoutEvent(object source, ElapsedEventArgs e)
        {
            HasTimedout = true;
            timer.Stop();
        }

        public void Start()
        {
            // Stopping first makes a Start during a running countdown restart it from zero.
            timer.Stop();
            HasTimedout = false;
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
