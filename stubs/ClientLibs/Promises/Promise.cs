// Replacement of the promises library the client scripts use (namespace Promises): a Deferred
// settles its Promise once; callbacks added later run at once, a second settle changes nothing,
// a rejection reaches the Fail callbacks. Settling may happen on any thread. Small working
// replacement written from its callers; only the called members.
using System;

namespace Promises
{
    /// <summary>The consumer side of a result that comes later.</summary>
    public class Promise<T>
    {
        private readonly object gate = new object();
        private Action<T> done;
        private Action<Exception> fail;
        private bool settled;
        private T value;
        private Exception error;

        public Promise<T> Done(Action<T> callback)
        {
            lock (gate)
            {
                if (!settled)
                {
                    done += callback;
                    return this;
                }
            }
            if (error == null) callback(value);
            return this;
        }

        public Promise<T> Fail(Action<Exception> callback)
        {
            lock (gate)
            {
                if (!settled)
                {
                    fail += callback;
                    return this;
                }
            }
            if (error != null) callback(error);
            return this;
        }

        internal void Settle(T result, Exception exception)
        {
            Action<T> onDone;
            Action<Exception> onFail;
            lock (gate)
            {
                if (settled) return;
                settled = true;
                value = result;
                error = exception;
                onDone = done;
                onFail = fail;
                done = null;
                fail = null;
            }
            if (exception == null) onDone?.Invoke(result);
            else onFail?.Invoke(exception);
        }
    }

    /// <summary>A promise without a value.</summary>
    public class Promise : Promise<object>
    {
        public Promise Done(Action callback)
        {
            Done(_ => callback());
            return this;
        }
    }

    /// <summary>The producer side: settles its promise once.</summary>
    public class Deferred<T>
    {
        private readonly Promise<T> promise = new Promise<T>();

        public void Resolve(T value = default(T))
        {
            promise.Settle(value, null);
        }

        public void Reject(Exception error)
        {
            promise.Settle(default(T), error ?? new Exception("rejected"));
        }

        public Promise<T> Promise()
        {
            return promise;
        }
    }

    /// <summary>The producer side of a promise without a value.</summary>
    public class Deferred
    {
        private readonly Promise promise = new Promise();

        public void Resolve()
        {
            promise.Settle(null, null);
        }

        public Promise Promise()
        {
            return promise;
        }
    }
}
