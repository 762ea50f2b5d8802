/*
 * Checks a condition, and while it fails sleeps for all the time left until the deadline, then
 * checks again; returns false once no time remains.
 */
using System;
using System.Threading;

namespace DalroTo.Common.Tasks {
    public static class TaskUtil {
        public static bool Await(TimeSpan timeout, Func<bool> condition) {
            // Start is the deadline, not the start time.
            DateTime Start = DateTime.Now + timeout;
            while (!condition()) {
                timeout = Start - DateTime.Now;
                if (timeout > TimeSpan.Zero) {
                    Thread.Sleep((Int32)timeout.TotalMilliseconds);
                }
                else {
                    return false;
                }
            }

            return true;
        }
    }
}
