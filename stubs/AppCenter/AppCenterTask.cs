// Stand-in for the App Center Unity SDK's non-generic AppCenterTask: completes once and then runs its continuations.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Unity
{
    public class AppCenterTask
    {
        protected readonly object _lockObject = new object();

        private readonly List<Action<AppCenterTask>> _continuations = new List<Action<AppCenterTask>>();
        private bool _isComplete;

        public AppCenterTask()
        {
        }

        /// <summary>Runs the action when the task completes, or at once if it already has.</summary>
        public void ContinueWith(Action<AppCenterTask> continuationAction)
        {
            lock (_lockObject)
            {
                if (_isComplete)
                {
                    continuationAction(this);
                    return;
                }
                _continuations.Add(continuationAction);
            }
        }

        protected void ThrowIfCompleted()
        {
            if (_isComplete)
                throw new InvalidOperationException("The task has already completed.");
        }

        /// <summary>Marks the task complete and runs the continuations added so far, in order.</summary>
        protected void CompletionAction()
        {
            lock (_lockObject)
            {
                _isComplete = true;
                Action<AppCenterTask>[] continuations = _continuations.ToArray();
                _continuations.Clear();
                foreach (Action<AppCenterTask> continuation in continuations)
                    continuation(this);
            }
        }
    }
}
