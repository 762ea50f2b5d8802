/*
 * Runs an enter action on a target when created and a leave action once when disposed, optionally
 * disposing the target afterwards. AccessSection builds on it to acquire and release a semaphore
 * for a scope.
 */
using System;

namespace DalroTo.BriteLio.Common.Sections
{
    internal class ToggleSection<T> : IDisposable
    {
        private readonly Action<T> _actionLeave;
        private readonly bool _dispose;
        private readonly T _target;
        private bool _disposed;

        public ToggleSection(T target, Action<T> onEnter, Action<T> onLeave, bool dispose = true)
        {
            // Equals also handles value types, where a boxed value is never null.
            if (Equals(target, null)) throw new ArgumentNullException("target");
            _target = target;
            _actionLeave = onLeave;
            _dispose = dispose;
            if (onEnter != null) onEnter(_target);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public static implicit operator T(ToggleSection<T> section)
        {
            return section._target;
        }

        private void Dispose(bool disposing)
        {
            // A second Dispose does nothing, so the leave action runs at most once.
            if (_disposed) return;

            if (disposing)
            {
                if (_actionLeave != null) _actionLeave(_target);
                if (_dispose) (_target as IDisposable)?.Dispose();
            }

            _disposed = true;
        }
    }
}
