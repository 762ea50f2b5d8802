/*
 * Reports whether the program runs on a POSIX-style platform, judged from the OS platform ID,
 * through one shared Instance. The protected constructor lets a subclass set the flag directly.
 */
using System;

namespace BriteLio.Common.Hosting
{
    public class RunEnvironment
    {
        protected RunEnvironment(bool isPosix)
        {
            this.IsPosix = isPosix;
        }

        private RunEnvironment() : this(Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX || Environment.OSVersion.Platform == (PlatformID)128)
        {
        }

        public bool IsPosix { get; private set; }

        public static RunEnvironment Instance { get; } = Instance ?? new RunEnvironment();
    }
}
