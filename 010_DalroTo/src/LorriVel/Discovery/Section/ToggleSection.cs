/*
 * Runs an enter action on a non-null target when constructed and a leave action on the first
 * Dispose, so a using block brackets work on the target. When dispose is true, the target is also
 * disposed after leaving if it implements IDisposable.
 */
using System;

namespace DalroTo.LorriVel.Discovery.Section
{
    class ToggleSection< T >
        : IDisposable
    {
        public ToggleSection( T target, Action< T > onEnter, Action< T > onLeave, bool dispose = true )
        {
            if( target == null )
            {
                throw new ArgumentNullException( nameof( target ) );
            }

            _target = target;
            _actionLeave = onLeave;
            _dispose = dispose;

            // Enter runs last; if it throws, no instance is returned, so leave never runs.
            onEnter?.Invoke( _target );
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }
        
        /// <summary>
        /// Lets a section be passed wherever the wrapped target is expected.
        /// </summary>
        public static implicit operator T( ToggleSection< T > section ) => section._target;

        private void Dispose( bool disposing )
        {
            // Later calls return here, so leave and disposal run at most once.
            if( _disposed )
            {
                return;
            }

            if( disposing )
            {
                _actionLeave?.Invoke( _target );

                if( _dispose )
                {
                    ( _target as IDisposable )?.Dispose();
                }
            }

            _disposed = true;
        }

        private readonly T _target;
        private readonly Action< T > _actionLeave;
        private readonly bool _dispose;

        private bool _disposed;
    }
}
