/*
 * Stamps arriving lines with a UTC start time plus Stopwatch elapsed time, so stamps never go
 * backwards even if the system clock changes. It keeps the current and previous line stamps for
 * measuring gaps.
 */
using System;
using System.Diagnostics;

namespace Zennorio.SerialPort
{
    public class SerialTimer
    {
        readonly DateTime startTime;
        readonly Stopwatch stopwatch;
        DateTime? _currentTimestamp = null;

        SerialTimer()
        {
            this.startTime = DateTime.UtcNow;
            this.stopwatch = Stopwatch.StartNew();
        }

        public static SerialTimer StartNew()
        {
            return new SerialTimer();
        }

        DateTime Now => this.startTime + this.stopwatch.Elapsed;

        public void MarkNewLineArrival()
        {
            var now = this.Now;

            // A mark that is not strictly later than the current stamp is ignored and leaves both
            // stamps unchanged, so stored stamps always increase.
            if (this._currentTimestamp != null && now <= this._currentTimestamp)
            {
                // under Windows, timer resolution is very bad
                return;
            }

            this.LastLineTimestamp = this._currentTimestamp;
            this._currentTimestamp = now;
        }

        public DateTime CurrentLineTimestamp
        {
            get
            {
                if (this._currentTimestamp == null)
                {
                    throw new InvalidOperationException("Must call MarkNewLineArrival at least once!");
                }
                return this._currentTimestamp.GetValueOrDefault();
            }
        }

        public DateTime? LastLineTimestamp { get; private set; }

        public TimeSpan TimeElapsedBetweenLatestLines
        {
            get
            {
                // Until a second mark is accepted there is no previous stamp, so the gap is
                // measured from construction. It throws until the first mark.
                return this.LastLineTimestamp == null
                    ? this.CurrentLineTimestamp - this.startTime
                    : this.CurrentLineTimestamp - this.LastLineTimestamp.Value;
            }
        }

        public TimeSpan TimeElapsedFromLastLineToNow
        {
            get
            {
                var now = this.Now;
                // Measures up to now from the current stamp, or from construction if no line has
                // been marked yet.
                return this._currentTimestamp == null ? now - this.startTime : now - this._currentTimestamp.Value;
            }
        }
    }
}
