using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Xml.Serialization;
using System.Collections.ObjectModel;


namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// Base class for each command's execution.
    /// </summary>
    public abstract class BaseCommand : IExceptionPolicy
    {
        /// <summary>
        ///  Command name which can be specified by user or the same as CommandConfig.Name.
        /// </summary>
        public string CommandName { get; set; }

        /// <summary>
        /// The instance used by user to log message.
        /// </summary>
        public Log Loger { get; internal set; }

        /// <summary>
        /// Write the message to log.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="reason"></param>
        protected void WriteLog(string message, LogEntryReason reason = LogEntryReason.Info)
        {
            // Logging is silently skipped while no Log has been assigned.
            if (Loger != null) Loger.Write(reason, message);
        }

        protected void WriteErrorLog(string message, Exception ex)
        {
            if (Loger != null) Loger.Write(LogEntryReason.Error, message, ex);
        }

        /// <summary>
        /// Execute business logic on derived and invoke by base class.
        /// </summary>
        /// <param name="ctx"></param>
        protected abstract bool ExecuteInternal(CmdContext ctx);

        /// <summary>
        /// Execute the command while invoked by driver.
        /// </summary>
        /// <param name="context"></param>
        public bool Execute(CmdContext context)
        {
            Contract.Requires<ArgumentNullException>(context != null);
            bool retval = false;
            try
            {
                WriteLog("开始执行命令" + this.CommandName, LogEntryReason.Info);
                retval = ExecuteInternal(context);
            }
            catch (Exception e)
            {
                // The exception is recorded and logged, not rethrown. With ContinuedWhenError the
                // method reports true so later commands still run; otherwise retval stays false.
                AddUnhandledEx(e);
                WriteErrorLog("产生异常！", e);
                if (ContinuedWhenError)
                {
                    return true;
                }
            }
            finally
            {
                // Runs on every path, including the early return, so each start line gets a
                // matching end line.
                WriteLog("结束执行命令" + this.CommandName, LogEntryReason.Info);
            }
            return retval;
        }

        /// <summary>
        ///  A flag specified when command instance occour exception, stop or continued executed other command located after current in pipeline.
        /// </summary>
        public bool ContinuedWhenError { get; protected internal set; }

        #region Implement interface

        protected void AddUnhandledEx(Exception ex)
        {
            unhandledEx.Add(ex);
        }

        public ReadOnlyCollection<Exception> UnhandledExceptions
        {
            get
            {
                // AsReadOnly wraps the live list, so a view taken earlier also shows exceptions
                // added later.
                return unhandledEx.AsReadOnly();
            }
        }

        /// <summary>
        /// Exceptions accumulate over every Execute call on this instance, and nothing here clears
        /// them.
        /// </summary>
        List<Exception> unhandledEx = new List<Exception>();

        #endregion
    }
}
