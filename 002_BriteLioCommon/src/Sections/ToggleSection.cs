/*
 * Wraps a target between an enter callback, run synchronously in the constructor, and a leave
 * callback, run on Dispose, so that a using block brackets the work. When the dispose flag is set,
 * Dispose also disposes the target if it is IDisposable. The section converts implicitly to its
 * target.
 */
using System;
using System.Threading.Tasks;

namespace BriteLio.Common.Sections
{
    public class ToggleSection<T> : IDisposable
    {
        private readonly Action<T, string> _actionLeave;
        private readonly bool _dispose;
        protected readonly string Caller;
        private readonly T _target;
        private bool _disposed;

        public ToggleSection(T target, Func<T, string, Task> onEnter, Action<T, string> onLeave, string caller = "", bool dispose = true)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            _target = target;
            Caller = caller;
            _actionLeave = onLeave;
            _dispose = dispose;
            // Blocks on the returned task, so the constructor returns only after entering has
            // finished. A null callback or a null task skips entering, and an exception from the
            // task is rethrown here.
            onEnter?.Invoke(_target, caller)?.GetAwaiter().GetResult();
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
            // Repeated Dispose calls do nothing, so onLeave runs at most once.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                _actionLeave?.Invoke(_target, Caller);

                if (_dispose)
                {
                    ((_target as IDisposable))?.Dispose();
                }
            }
            _disposed = true;
        }
    }
}
