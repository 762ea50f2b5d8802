/*
 * Wraps one call of a function that takes a state object, exposing it as an IAsyncResult. Execute
 * runs the call on whatever thread invokes it and stores either the result or the thrown
 * exception, then signals the done event. GetResult blocks on that event. It then returns the
 * result or rethrows the stored error wrapped in TargetInvocationException.
 */
using System;
using System.Reflection;
using System.Threading;

namespace DalroTo.Common.Tasks {
    public sealed class TaskRun<T> : IAsyncResult<T> {
        private Func<object, T> AsyncCall;
        private ManualResetEvent doneEvent = new ManualResetEvent(false);
        private Exception callError;

        public TaskRun(Func<object, T> call) {
            AsyncCall = call;
        }

        public T AsyncResult { get; set; }
        public object AsyncState { get; private set; }

        public WaitHandle AsyncWaitHandle {
            get {
                return doneEvent;
            }
        }

        public bool CompletedSynchronously {
            get {
                // False in every case, because completion is only signalled from Execute and never
                // during construction.
                return false;
            }
        }

        public bool IsCompleted {
            get {
                // A zero-timeout wait only polls the event and never blocks.
                return doneEvent.WaitOne(0, false);
            }
        }

        public void Execute(object state) {
            AsyncState = state;
            // If the call throws, the error is kept and rethrown by GetResult.
            try {
                AsyncResult = AsyncCall(AsyncState);
            } catch (Exception ex) {
                callError = ex;
            } finally {
                doneEvent.Set();
            }
        }

        public T GetResult() {
            doneEvent.WaitOne();
            if (callError != null) {
                throw new TargetInvocationException(callError);
            }
            return AsyncResult;
        }

        public void Dispose() {
            doneEvent.Close();
        }
    }
}
