using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Diagnostics.Contracts;

namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// Runs queued tasks on a fixed set of threads created in the constructor. Each thread exits
    /// once adding is completed and the queue is drained.
    /// </summary>
    public class BatchExecuteScheduler : TaskScheduler, IDisposable
    {
        private Thread[] dispatchthreads;
        private BlockingCollection<Task> worktasks;
        private int concurrentlevel;

        public BatchExecuteScheduler(int concurentnum)
        {
            // With zero, no dispatch thread exists and queued tasks are never started.
            dispatchthreads = new Thread[concurentnum];
            worktasks = new BlockingCollection<Task>();
            this.concurrentlevel = concurentnum;
            for (int i = 0; i < concurentnum; i++)
            {
                dispatchthreads[i] = new Thread(() =>
                 {
                     foreach (var t in worktasks.GetConsumingEnumerable())
                     {
                         this.TryExecuteTask(t);
                     }
                 });
                dispatchthreads[i].Start();
            }

        }

        protected override void QueueTask(Task task)
        {
            // Exact comparison: LongRunning combined with any other option goes to the shared
            // queue.
            if (task.CreationOptions == TaskCreationOptions.LongRunning)
            {
                // If the task is tagged as long-running, then we spin up a new thread
                // and use that to execute the task as opposed to queueing it on our threads
                Thread thread = new Thread(() => TryExecuteTask(task));
                thread.Start();
            }
            else
            {
                // Queue the task for execution with our threads
                worktasks.Add(task);
            }
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // If this thread isn't one of our dispatch threads, we don't support inlining
            if (dispatchthreads.Contains(Thread.CurrentThread))
            {
                return TryExecuteTask(task);
            }
            return false;
        }

        public override int MaximumConcurrencyLevel
        {
            get { return concurrentlevel; }
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return worktasks.ToArray();
        }

        public void Finished()
        {
            // Lets the threads drain the queue and exit, without waiting for them.
            worktasks.CompleteAdding();
        }
        public void Dispose()
        {
            // Blocks until every queued task has run. It may follow Finished.
            worktasks.CompleteAdding();
            foreach (var t in dispatchthreads)
            {
                t.Join();
            }
        }
    }
}
