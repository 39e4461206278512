using System;
using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace Microsoft.AppCenter.Unity
{
    /// <summary>
    /// Represents a C# task that can be waited on.
    /// </summary>
    /// <typeparam name="TResult">The type of the result.</typeparam>
    public class AppCenterTask<TResult> : AppCenterTask
    {
        public TResult Result { get; private set; }
        public Exception Exception { get; private set; }

        /// <summary>
        /// A task can complete only once. A second SetResult or SetException throws, and
        /// continuations run under the lock.
        /// </summary>
        internal void SetResult(TResult result)
        {
            lock (_lockObject)
            {
                ThrowIfCompleted();

                Result = result;
                CompletionAction();
            }
        }

        internal void SetException(Exception exception)
        {
            lock (_lockObject)
            {
                ThrowIfCompleted();
                Exception = exception;
                CompletionAction();
            }
        }

        /// <summary>
        /// Provides a custom awaiter that can be used to support async/await.
        /// This also allows access to a value of type <see cref="TResult"/>.
        /// Typically this method is not called explicitly but is instead used
        /// by compiler-generated code. 
        /// </summary>
        public System.Runtime.CompilerServices.TaskAwaiter<TResult> GetAwaiter()
        {
            // Bridges to a TaskCompletionSource so the task can be awaited. The continuation
            // forwards either the result or the exception.
            var tcs = new TaskCompletionSource<TResult>();
            ContinueWith(task =>
            {
                if (task.Exception == null)
                {
                    tcs.SetResult(task.Result);
                }
                else
                {
                    tcs.SetException(task.Exception);
                }
            });
            return tcs.Task.GetAwaiter();
        }

        public AppCenterTask()
        {
        }

        /// <summary>
        /// Provides a mechanism for executing continuation logic once an <see cref="AppCenterTask"/> has finished execution.
        /// </summary>
        /// <param name="continuationAction">An action that takes an <see cref="AppCenterTask<TResult>"/> as an argument and represents
        /// the code that will run once this task has been completed.</param>
        public void ContinueWith(Action<AppCenterTask<TResult>> continuationAction)
        {
            // The continuation receives this typed instance rather than the base task.
            base.ContinueWith(typedTask => { continuationAction(this); });
        }
        
        internal static AppCenterTask<TResult> FromCompleted(TResult result)
        {
            var task = new AppCenterTask<TResult>();
            task.SetResult(result);
            return task;
        }
    }
}
