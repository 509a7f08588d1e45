/*
 * Makes the caller wait synchronously: StartTimer logs a zero run time as an error, then sleeps
 * the current thread for runTime milliseconds, sets the private done flag and resets runTime to
 * zero.
 */
using System;
using System.Threading;

namespace Scanalyzer
{
    class TimeoutTimer
    {
        Logger Log;
      
        public Boolean TimerDone { get; set; }

        bool timerDone;

        private int runTime;
        public int SetRunTime
        {
            set {this.runTime = value; }
        }

        private String timerName;
        public String TimerName
        {
            get { return timerName; }
            set { timerName = value; }
        }

        public void StartTimer()
        {
            if (Log == null)
                Log = new Logger(this);

            if (this.runTime == 0)
            {
                Log.Error("The timer " + this.timerName + " was started with a zero value!");
            }

            _Timer();            
        }

        private void _Timer()
        {
            // Once set, the flag is never cleared in this class, so every later start returns at
            // once.
            if (!timerDone)
            {
                System.Threading.Thread.Sleep(this.runTime);
                this.timerDone = true;
                runTime = 0;
            }
        }
    }
}
