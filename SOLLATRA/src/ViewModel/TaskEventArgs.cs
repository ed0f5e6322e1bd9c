/*
 * Event arguments that carry a UserTaskState, set once at construction and exposed read-only
 * through TaskState.
 */
using System;

namespace SOLLATRA.ViewModel
{
    public class TaskEventArgs : EventArgs
    {
        private readonly UserTaskState _state;

        public TaskEventArgs(UserTaskState state)
        {
            this._state = state;
        }

        public UserTaskState TaskState
        {
            get { return _state; }
        }
    }
}
