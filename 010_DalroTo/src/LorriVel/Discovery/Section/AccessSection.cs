using System.Threading;

namespace DalroTo.LorriVel.Discovery.Section
{
    /// <summary>
    /// Encapsulates a <see cref="SemaphoreSlim"/> in a section.
    /// </summary>
    class AccessSection
        : ToggleSection<SemaphoreSlim>
    {
        /// <inheritdoc cref="ToggleSection{T}" />
        public AccessSection( SemaphoreSlim target )
        : base( target, OnEnter, OnLeave, dispose: false )
        {
        }

        /// <summary>
        /// Blocks with no timeout until a slot frees up.
        /// </summary>
        static void OnEnter( SemaphoreSlim obj ) => obj.Wait();

        /// <summary>
        /// Runs only once, on the first Dispose; the semaphore itself stays undisposed.
        /// </summary>
        static void OnLeave( SemaphoreSlim obj ) => obj.Release();
    }
}
