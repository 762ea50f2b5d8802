/*
 * Decides once per process, in the shared Instance, whether the platform is POSIX-like: Unix,
 * MacOSX or the raw platform value 128. The protected constructor lets subclasses set the flag
 * themselves.
 */
using System;

namespace DalroTo.BriteLio.Common.Hosting
{
    internal class RunEnvironment
    {
        public static readonly RunEnvironment Instance = new RunEnvironment(Environment.OSVersion.Platform == PlatformID.Unix ||
                                                                            Environment.OSVersion.Platform == PlatformID.MacOSX ||
                                                                            (int) Environment.OSVersion.Platform == 128);
        protected RunEnvironment(bool isPosix)
        {
            IsPosix = isPosix;
        }

        public bool IsPosix { get; private set; }
    }
}
