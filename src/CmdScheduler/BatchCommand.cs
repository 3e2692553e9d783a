/*
 * Runs a list of child commands as one command, either all at once on a scheduler limited by
 * MaxThreads or one after another. ExecuteInternal first gives each child the batch's logger, then
 * picks a path from excuteParellel, a private field that only the protected constructor assigns
 * (to true). Both paths return true only when every child that ran returned true. The list is
 * exposed through ICollection<Command>, so children can be added, replaced or removed before
 * execution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections;
using System.Diagnostics.Contracts;

namespace Kingdee.BOS.CmdScheduler
{
    public class BatchCommand : BaseCommand, ICollection<Command>
    {
        /// <summary>
        /// Defaults shared by every constructor: five threads, parallel execution, no early stop on
        /// error, no pending cancel. Derived batches reach these through the implicit base call.
        /// </summary>
        protected BatchCommand()
        {
            this.MaxThreads = 5;
            this.breakWhenError = false;
            this.excuteParellel = true;
            this.CancelPending = false;

        }
        /// <summary>
        /// Chains to the protected constructor for the defaults, then adds one child per command
        /// config in the config's order.
        /// </summary>
        public BatchCommand(BatchCommandConfig config):this()
        {
            Contract.Requires<ArgumentNullException>(config != null);

            this.CommandName = config.Name;
            foreach (var cmdconfig in config.Commands)
            {
                Add(new Command(cmdconfig));
            }
            

        }

        List<Command> cmds = new List<Command>();
        public Int32 MaxThreads { get; set; }
        bool excuteParellel;
        /// <summary>
        /// Children are given the logger on every run, so a logger swapped between runs still
        /// reaches them.
        /// </summary>
        protected override Boolean ExecuteInternal(CmdContext ctx)
        {
            foreach (var item in this.cmds)
            {
                item.Loger = this.Loger;
            }
            if (excuteParellel) return ExcuteParallel(ctx);
            else return ExcuteSerial(ctx);
        }

        bool breakWhenError = false;
        public Boolean CancelPending { get; set; }
        private Boolean ExcuteSerial(CmdContext ctx)
        {
            var result = true;
            for (int i = 0; i < this.cmds.Count; i++)
            {
                // Checked before each child, so setting it mid-run skips the remaining children,
                // and the result covers only those that ran.
                if (CancelPending)
                {
                    break;
                }
                // Execute sits left of && so it always runs; a failure does not short-circuit
                // later children. Example: results true, false, true give false overall, and all
                // three run unless breakWhenError is set.
                result = this.cmds[i].Execute(ctx) && result;
                if (this.breakWhenError && !result)
                {
                    break;
                }
            }

            return result;
        }

        private Boolean ExcuteParallel(CmdContext ctx)
        {
            var result = true;
            try
            {
                var sc = new BatchExecuteScheduler(MaxThreads);
                // Tasks are created unstarted so each can be started on the batch scheduler
                // instead of the default pool; each lambda captures its own query variable.
                var tasks = (from cmd in this.cmds select new Task<Boolean>(() => cmd.Execute(ctx))).ToArray();
                foreach (var t in tasks)
                {
                    t.Start(sc);
                }

                // If any child throws, WaitAll raises AggregateException and control goes to the
                // catch below.
                Task.WaitAll(tasks);
                sc.Finished();
                foreach (var t in tasks)
                {
                    // One false task result makes the whole batch false, but every task has
                    // already finished by this point.
                    result = result && t.Result;
                }
                return result;
            }
            catch (AggregateException aggEx)
            {
                // The aggregate is recorded, and each inner exception is logged separately so no
                // child's error is lost; the batch then reports failure.
                AddUnhandledEx(aggEx);
                foreach (var e in aggEx.InnerExceptions)
                {
                    this.Loger.Write(LogEntryReason.Error, "执行命令异常", e);
                }

                return false;
            }
        }
        #region ICollection<Command> 成员

        /// <summary>
        /// The setter replaces a child in place, so its position in serial order is kept.
        /// </summary>
        public Command this[int index]
        {
            get { return cmds[index]; }
            set { cmds[index] = value; }
        }

        public void Add(Command item)
        {
            var cnt = this.Count;
            cmds.Add(item);
            Contract.Ensures(this.Count >= cnt);
        }

        public void Clear()
        {
            cmds.Clear();
            Contract.Ensures(this.Count == 0);
        }

        public bool Contains(Command item)
        {
            Contract.Ensures(!Contract.Result<bool>() || this.Count > 0);
            return cmds.Contains(item);
        }

        public int Count
        {
            get
            {
                Contract.Ensures(Contract.Result<int>() >= 0);
                return cmds.Count;
            }
        }

        public bool Remove(Command item)
        {
            return cmds.Remove(item);
        }

        public IEnumerator<Command> GetEnumerator()
        {
            Contract.Ensures(Contract.Result<IEnumerator<Command>>() != null);
            return cmds.GetEnumerator();
        }

        #endregion
        #region ICollection<T> 成员

        public void CopyTo(Command[] array, int arrayIndex)
        {
            Contract.Requires(array != null);
            Contract.Requires(arrayIndex >= 0);
            Contract.Requires(arrayIndex + this.Count <= array.Length);
            cmds.CopyTo(array, arrayIndex);
        }


        #endregion
        #region ICollection<T> 成员

        public bool IsReadOnly
        {
            get { return false; }
        }

        #endregion

        #region IEnumerable 成员

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
