/*
 * Holds a SemaphoreSlim for the section's lifetime: it waits in the constructor and releases on
 * dispose.
 */
using System.Threading;

namespace DalroTo.BriteLio.Common.Sections
{
    internal class AccessSection : ToggleSection<SemaphoreSlim>
    {
        /// <summary>
        /// False keeps the shared semaphore undisposed.
        /// </summary>
        public AccessSection(SemaphoreSlim target) : base(target, OnEnter, OnLeave, false)
        {
        }

        private static void OnEnter(SemaphoreSlim obj)
        {
            obj.Wait();
        }

        private static void OnLeave(SemaphoreSlim obj)
        {
            obj.Release();
        }
    }
}
