/*
 * Runs a named, ordered list of commands built from a TaskFlowConfig, either on the calling thread
 * or in a thread-pool task. Execute walks the linked list and, for each command, asks PreExcute
 * subscribers whether to skip it, then runs it with the shared CmdContext and logger. After each
 * command it reports progress and lets CmdExcuted subscribers stop the flow. A command whose
 * Execute returns false ends the run. The isbusy and cancelling flags are shared by Execute and
 * Cancel, and a logger must be set, as Build does, before Execute is called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// TaskFlow由一组命令组成，有顺序关系
    /// TaskFlow的执行结果为执行的某个命令的结果（通常是最后一个命令）
    /// </summary>
    public class TaskFlow
    {
        /// <summary>
        /// Replaced on every StartExcecute call, so Cancel signals whichever source is current.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// Checked before each command. Set by Cancel or by a CmdExcuted handler, and cleared at
        /// the start of Execute.
        /// </summary>
        private bool cancelling = false;
        /// <summary>
        /// True for the duration of Execute, so a second Execute on the same instance throws
        /// instead of running.
        /// </summary>
        private bool isbusy = false;
        private Log loger;
        /// <summary>
        /// Holds commands in execution order. AddTaskByConfig appends each new command at the end.
        /// </summary>
        private LinkedList<BaseCommand> Commands;

        public TaskFlow()
        {
            Commands = new LinkedList<BaseCommand>();
        }

        /// <summary>
        /// 通过配置和已经创建好的日志来构建任务流程
        /// </summary>
        /// <param name="config"></param>
        /// <param name="loger"></param>
        /// <returns></returns>
        public static TaskFlow Build(TaskFlowConfig config, Log loger)
        {
            TaskFlow taskFlow = CreateTaskflow(config);
            taskFlow.loger = loger;
            return taskFlow;
        }

        /// <summary>
        /// 通过配置来构建一个任务流程
        /// </summary>
        /// <param name="config">任务流程配置</param>
        /// <returns>任务流程</returns>
        public static TaskFlow Build(TaskFlowConfig config)
        {
            TaskFlow taskFlow = CreateTaskflow(config);
            // The default logger appends UTF-8 text to a file named from TaskFlowName. This works
            // only because CreateTaskflow has already set the name.
            taskFlow.loger = new Log(new FileLogWriter(LogFileFactory.Create(taskFlow.TaskFlowName), Encoding.UTF8, true));
            return taskFlow;
        }

        private static TaskFlow CreateTaskflow(TaskFlowConfig config)
        {
            TaskFlow taskFlow = new TaskFlow();
            taskFlow.TaskFlowName = config.Name;
            // Each config becomes a command through CommandFactory, in list order. An unknown
            // config type throws, and no flow is returned.
            foreach (BaseCommandConfig cmdConf in config.Commands)
            {
                taskFlow.AddTaskByConfig(cmdConf);
            }
            return taskFlow;
        }

        public void AddTaskByConfig(BaseCommandConfig config)
        {
            BaseCommand command = CommandFactory.Create(config);
            Commands.AddLast(command);
        }

        /// <summary>
        /// 任务流程的名称
        /// </summary>
        public string TaskFlowName { get; private set; }

        /// <summary>
        /// 命令执行进度通知
        /// </summary>
        /// <remarks>
        /// 因为命令的执行时使用线程池线程，而Winform等UI线程模型通常要求更新有UI线程
        /// 完成，这也导致了在某些时候不能够通过event直接通知调用方。有一种解决方案使用
        /// SynchronizationContext，其本质是调用方法BeginInvoke来完成将异常完成转为同步完成。
        /// 这要求调用TaskFlow的代码遵守相同的机制，导致TaskFlow比较复杂。
        /// 
        /// □ 因此，这里使用事件参数ProgessEventArgs来向调用方提供具体的进度。而具体转化为
        /// Winfrom进度条进度的代码有调用方实现，因为这个时想对简单的。
        /// □ 还有另外一个方式能够实现交叉线程的简单通知，就是使用.net4.0之前的begininvoke和
        ///   auto reset event，但是使用简单的变量与事件结合，就不需要进行线程同步了，比较简单
        ///   这样程序看着清晰。
        /// </remarks>
        public event EventHandler<ProgessEventArgs> ProgressChanged;

        /// <summary>
        ///  命令执行完成之后的会调用；
        /// 通过<see cref="AfterCmdExcutedEventArg"/>能够确定是否接着执行流程。
        /// 
        /// 执行的信息能够通过<see cref="BaseCommand.Context"/>获得的，不用再通过通知上下文的信息。
        /// </summary>
        public event EventHandler<AfterCmdExcutedEventArg> CmdExcuted;

        /// <summary>
        /// arg指示是否跳过该命令执行
        /// 命令执行前会调用该事件
        /// </summary>
        public event EventHandler<BeforeCmdExcutedEventArg> PreExcute;

        /// <summary>
        /// Generate and forward progress report to subscribed event handlers
        /// </summary>
        /// <param name="cmdTotal">number of command in taskflow</param>
        /// <param name="currentCmdNo">current command no</param>
        /// <param name="message"></param>

        private void ReportProgress(int cmdTotal, int currentCmdNo, string message)
        {
            if (ProgressChanged != null)
            {
                // Progress is computed by ProgessEventArgs.GetProgress from the finished and total
                // counts, and only when someone is subscribed.
                int progress = ProgessEventArgs.GetProgress(cmdTotal, currentCmdNo);
                ProgressChanged(this, new ProgessEventArgs(progress, message, null));
            }
        }

        /// <summary>
        /// run task flow in calling thread
        /// 
        /// resultExtract : 从上下文中抽取最终结果
        /// </summary>
        /// <param name="resultExtract">extracts the result from the context after execution</param>
        /// <returns>result extracted by resultExtract</returns>
        public T Execute<T>(CmdContext ctx, Func<CmdContext, T> resultExtract)
        {
            // resultExtract runs after the flow ends by completion, cancellation or a failed
            // command, and sees whatever the context holds at that point. It does not run if
            // Execute throws.
            Execute(ctx);
            return resultExtract(ctx);
        }

        public void Execute(CmdContext ctx)
        {
            // A call made while a run is active throws ApplicationException. The finally block
            // clears the flag even when a command throws.
            if (isbusy)
                throw new ApplicationException("任务流程正在执行，不能在次启动");
            isbusy = true;
            try
            {
                // A flag left by an earlier Cancel is cleared here, so only a cancel made during
                // this run stops the loop.
                cancelling = false;
                loger.Write(LogEntryReason.Info, "开始任务流程" + TaskFlowName);
                var it = Commands.First;
                int finishedNo = 0;
                // The opening report, 0 of N finished, is sent only when the flow has commands.
                if (Commands.Count > 0)
                    ReportProgress(Commands.Count, finishedNo, "开始执行任务流程");
                // The loop also stops at the first node whose command is null.
                for (; it != null && it.Value != null; it = it.Next)
                {
                    if (cancelling)
                    {
                        loger.Write(LogEntryReason.Info, "命令执行流程被终止");
                        break;
                    }

                    // Each command receives the flow's logger just before it runs.
                    it.Value.Loger = loger;

                    if (PreExcute != null)
                    {
                        BeforeCmdExcutedEventArg arg = new BeforeCmdExcutedEventArg(it.Value);
                        PreExcute(this, arg);
                        // A skipped command raises neither finishedNo, a progress report nor
                        // CmdExcuted. With 4 commands and one skipped, the last report is 3 of 4.
                        if (arg.Skip)
                            continue;
                    }

                    // A false result stops the flow without counting, reporting or raising
                    // CmdExcuted for that command.
                    if (!it.Value.Execute(ctx))
                    {
                        loger.Write(LogEntryReason.Info, "命令执行结果判定失败，流程终止");
                        break;
                    }

                    finishedNo += 1;
                    string message = string.Format("命令{0}执行完成", it.Value.CommandName);
                    ReportProgress(Commands.Count, finishedNo, message);

                    if (CmdExcuted != null)
                    {
                        AfterCmdExcutedEventArg arg = new AfterCmdExcutedEventArg(it.Value);
                        CmdExcuted(this, arg);
                        // Setting Cancelled takes effect before the next command, because the flag
                        // is read at the top of each pass.
                        if (arg.Cancelled)
                            this.cancelling = true;
                    }
                }
                // Logged whether the loop finished, was cancelled or hit a failed command. Not
                // reached if a command throws.
                loger.Write(LogEntryReason.Info, "完成任务流程" + TaskFlowName);
            }
            finally
            {
                isbusy = false;
            }
        }


        /// <summary>
        /// 异步运行任务流程
        /// </summary>
        /// <param name="resultExtract">extracts the result from the context after execution</param>
        /// <param name="callback">callback when workitem completed, faulted or cancelled</param>
        /// <returns>taskflow execution</returns>
        public Task StartExcecute<T>(CmdContext ctx, Func<CmdContext, T> resultExtract, Action<AsyncResult<T>> callback)
        {
            // A fresh token source for each start. The token only stops a task that has not yet
            // begun; a running flow is stopped through the cancelling flag.
            cts = new CancellationTokenSource();
            var task = Task.Factory.StartNew(() => { return Execute<T>(ctx, resultExtract); }, cts.Token);
            // The three continuation options together cover every final task state, so callback
            // runs once with that state and any result.
            task.ContinueWith((t) => { callback(new AsyncResult<T>(t)); }, TaskContinuationOptions.OnlyOnRanToCompletion); //successed
            task.ContinueWith((t) => { callback(new AsyncResult<T>(t)); }, TaskContinuationOptions.OnlyOnFaulted); //faulted
            task.ContinueWith((t) => { callback(new AsyncResult<T>(t)); }, TaskContinuationOptions.OnlyOnCanceled); //canceled
            return task;
        }

        /// <summary>
        /// Runs Execute without result extraction and reports only the state flags and the
        /// exception.
        /// </summary>
        public Task StartExcecute<T>(CmdContext ctx, Action<AsyncResult> callback)
        {
            cts = new CancellationTokenSource();
            var task = Task.Factory.StartNew(() => { Execute(ctx); }, cts.Token);
            task.ContinueWith((t) => { callback(new AsyncResult(t)); }, TaskContinuationOptions.OnlyOnRanToCompletion);
            task.ContinueWith((t) => { callback(new AsyncResult(t)); }, TaskContinuationOptions.OnlyOnFaulted);
            task.ContinueWith((t) => { callback(new AsyncResult(t)); }, TaskContinuationOptions.OnlyOnCanceled);
            return task;
        }

        /// <summary>
        /// cancle the taskflow execution.
        /// </summary>
        public void Cancel()
        {
            // The flag stops a running loop before its next command. cts.Cancel only keeps a
            // not-yet-started task from running.
            cancelling = true;
            cts.Cancel();
        }
    }
}
