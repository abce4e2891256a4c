using System;

namespace Brinotec.Client.Infrastructure.Util {
    /// <summary>
    /// Measures the milliseconds between StartNew and Stop; read before Stop, it gives the time so far.
    /// Kept here, below Brinotec.Client.Infrastructure, because the query provider times its requests too.
    /// </summary>
    public class Stopwatch {
        private readonly DateTime started;
        private DateTime? stopped;

        private Stopwatch() {
            started = DateTime.UtcNow;
        }

        public static Stopwatch StartNew() {
            return new Stopwatch();
        }

        public void Stop() {
            if (stopped == null) {
                stopped = DateTime.UtcNow;
            }
        }

        public int ElapsedMilliseconds {
            get { return (int)((stopped ?? DateTime.UtcNow) - started).TotalMilliseconds; }
        }
    }
}
