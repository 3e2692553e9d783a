using System;
using System.Diagnostics.Contracts;
using System.Threading.Tasks;

namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// 异步的状态
    /// （与TaskStatus中除了created，watiing，running之外的其他状态相同）
    /// </summary>
    public class AsyncResult
    {
        /// <summary>
        /// Snapshots the task's flags and exception when constructed, so later changes to the task
        /// are not reflected. The task must not be null.
        /// </summary>
        public AsyncResult(Task task)
        {
            Contract.Requires<NullReferenceException>(task != null);
            // Task.IsCompleted is also true for faulted and canceled tasks, so check IsFaulted and
            // IsCanceled before treating this as success.
            IsCompleted = task.IsCompleted;
            IsFaulted = task.IsFaulted;
            IsCanceled = task.IsCanceled;
            // This is the task's AggregateException, and it is null unless the task faulted.
            Exception = task.Exception;
        }

        bool isCompleted;
        /// <summary>
        /// Is comleted execute command successful
        /// </summary>
        public bool IsCompleted
        {
            get { return isCompleted; }
            private set { isCompleted = value; }
        }

        bool isCanceled;
        /// <summary>
        /// Is cancelled
        /// </summary>
        public bool IsCanceled
        {
            get { return isCanceled; }
            private set { isCanceled = value; }
        }

        bool isFaulted;
        /// <summary>
        /// Is faulted when command execute
        /// </summary>
        public bool IsFaulted
        {
            get { return isFaulted; }
            private set { isFaulted = value; }
        }

        Exception exception;
        /// <summary>
        /// The exception of command execute occured
        /// </summary>
        public Exception Exception
        {
            get { return exception; }
            set { exception = value; }
        }
    }

    /// <summary>
    /// 异步结果
    /// </summary>
    /// <typeparam name="TResult"></typeparam>
    public class AsyncResult<TResult> : AsyncResult
    {
        public AsyncResult(Task<TResult> task)
            : base(task)
        {
            Contract.Requires<NullReferenceException>(task != null);
            // Task.Result throws on a faulted or canceled task, so it is read only after
            // RanToCompletion. Otherwise Result keeps default(TResult).
            if (task.Status == TaskStatus.RanToCompletion)
                Result = task.Result;
        }

        TResult result;
        /// <summary>
        /// Result of command execute, maybe null
        /// </summary>
        public TResult Result
        {
            get { return result; }
            private set { result = value; }
        }
    }
}
