/*
 * Runs one configured step, either as a PowerShell script in an in-process runspace or as a
 * separate console process, and judges success from the collected output. The constructor sets
 * defaults, then Build copies the argument format, timeout, context keys, file, assertion and
 * extract actions from the config. At run time GetArgumentString reads each mapped context value,
 * quotes it for the target shell and fills the format string. Output lines go to the listeners,
 * the Output buffer and the log. Afterwards each extract action reads Output, and ResultAssertion
 * alone decides the returned result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Text.RegularExpressions;

namespace Kingdee.BOS.CmdScheduler
{
    public class Command : BaseCommand
    {
        /// <summary>
        /// Run in list order after each execution, each against the context and the collected
        /// Output.
        /// </summary>
        public List<ExtractValueAction> ExtractValueActions = new List<ExtractValueAction>();

        /// <summary>
        /// Context keys whose quoted values fill the argument placeholders by position: key i fills
        /// {i}.
        /// </summary>
        internal List<String> MappToContext;
        

        internal Command(CommandConfig config)
        {
            this.HideWindow = true;
            this.UseShellExcute = false;
            this.WaitForExit = true;
            this.WithOutput = true;


            this.FileName = "";
            this.FormattedArgument = "";
            this.Listeners = new LineOutputListenerManager();
            this.ResultAssertion = new ResultAssertionNull();
            // A zero span means ExecuteConsoleApp waits without limit.
            this.TimeoutSpan = new TimeSpan(0);
            this.Output = new ProcessOuput();

            // Build overwrites the file, argument, timeout and assertion defaults above; the
            // window, shell, wait and output flags keep their defaults.
            Build(config);
        }

        private void Build(CommandConfig config)
        {
            Contract.Requires<ArgumentNullException>(config != null);

            this.Config = config;
            this.FormattedArgument = config.GetReallyFormatedArgument();
            this.TimeoutSpan = config.GetReallyTimeout();
            this.MappToContext = config.MapToContext;
            this.FileName = config.Template.File;
            this.CommandName = config.GetReallyName();


            this.ResultAssertion = ResultAssertionFactory.Create(config.ResultAssertion);
            

            this.IsPowerShell = config.Template.IsPowerShell;

            foreach (var exa in config.ExtractActions)
            {
                this.ExtractValueActions.Add(ExtractValueActionFactory.Create(exa.ContentKey, exa.Expression));
            }
        }

        public CommandConfig Config { get; private set; }
        public Boolean IsPowerShell { get; set; }
        public String FileName { get; set; }
        public String FormattedArgument { get; set; }
        public Boolean HideWindow { get; set; }
        public Boolean UseShellExcute { get; set; }
        public Boolean WithOutput { get; set; }
        public Boolean WaitForExit { get; set; }



        protected override Boolean ExecuteInternal(CmdContext ctx)
        {
            var excuted = true;
            if (IsPowerShell)
            {
                ExecutePSApp(ctx);
            }
            else
            {
                ExecuteConsoleApp(ctx);
            }

            // Extract actions run after all output is collected and before the assertion; here
            // their results are only logged.
            foreach (var eva in this.ExtractValueActions)
            {
                var extractResult = eva.Execute(ctx, this.Output);
                WriteLog(String.Format("取值表达式{0}返回结果{1}", eva.ToString(), extractResult), LogEntryReason.Info);


            }
            // Only the assertion decides the return value; the exit code reaches it only through
            // Output and is otherwise just logged below.
            excuted = this.ResultAssertion.Assert(Output);


            WriteLog(string.Format("进程{0}返回码{1}；判定表达式{3}执行返回{2} ", this.ProcessId, Output.ProcessExitCode, excuted, this.ResultAssertion.ToString()), LogEntryReason.Info);
            return excuted;
            
        }

        #region ExecutePSApp
        /// <summary>
        /// No child process exists on this path, so the exit code is always set to 0 and ProcessId
        /// to -1 as fixed values.
        /// </summary>
        protected void ExecutePSApp(CmdContext ctx)
        {
            var script = GetPSScript(ctx);
            // Logged through the virtual GetLogPSScript, which by default returns the same script
            // that is run.
            WriteLog(GetLogPSScript(ctx), LogEntryReason.None);
            var pso = ExecutePSScript(script);

            if (pso != null)
            {
                foreach (var p in pso)
                {
                    // Null pipeline items are skipped, so they add no empty lines to Output.
                    if (p != null)
                    {
                        var v = p.ToString();
                        Listeners.WriteMessage(v);
                        Output.AddLine(v);
                        WriteLog(v, LogEntryReason.None);
                    }
                }
            }

            this.Output.ProcessExitCode = 0;
            
            this.Output.PSOutput = pso;
            this.ProcessId = -1;
        }

        protected virtual String GetLogPSScript(CmdContext ctx)
        {
            return GetPSScript(ctx);
        }

        protected virtual String GetPSScript(CmdContext ctx)
        {
            // The script is the file followed by the formatted arguments, separated by one space;
            // e.g. FileName .\deploy.ps1 with argument "a" gives .\deploy.ps1 "a".
            var script = string.Format("{0} {1}", FileName, GetArgumentString(ctx));
            return script;
        }
        #endregion

        protected void ExecuteConsoleApp(CmdContext ctx)
        {
            using (var p = new Process())
            {
                var command = GetConsoleAppCommandName(ctx);
                WriteLog(GetLogConsoleAppCommandName(ctx), LogEntryReason.None);
                var psi = new System.Diagnostics.ProcessStartInfo(command.FileName, command.Argument);
                if (this.HideWindow)
                {
                    psi.CreateNoWindow = true;
                }

                psi.UseShellExecute = this.UseShellExcute;
                // Standard input is redirected together with output so that a PowerShell console
                // can be sent exit below.
                psi.RedirectStandardInput = this.WithOutput;
                psi.RedirectStandardOutput = this.WithOutput;
                psi.RedirectStandardError = this.WithOutput;


                p.EnableRaisingEvents = true;
                p.StartInfo = psi;


                CommandRuntime.Start(p);
                if (this.WithOutput)
                {
                    // For a file name containing powershell (any case), writing exit and closing
                    // standard input lets the shell end after its work instead of reading more
                    // input.
                    if (this.FileName.IndexOf("powershell", StringComparison.InvariantCultureIgnoreCase) > -1)
                    {
                        using (var sw = p.StandardInput)
                        {
                            sw.WriteLine("exit");
                        }
                    }

                    // 输出异步读取，超时才能生效；错误输出也要读走，否则写满管道后子进程会阻塞
                    p.OutputDataReceived += (sender, e) =>
                    {
                        var lineContent = e.Data;
                        // A null line marks the end of the stream.
                        if (lineContent == null) return;
                        Listeners.WriteMessage(lineContent);
                        Output.AddLine(lineContent);
                        WriteLog(lineContent, LogEntryReason.None);
                    };
                    // Error lines are only logged; they do not enter Output, so assertions and
                    // extract actions see standard output alone.
                    p.ErrorDataReceived += (sender, e) => { if (e.Data != null) WriteLog(e.Data, LogEntryReason.None); };
                    p.BeginOutputReadLine();
                    p.BeginErrorReadLine();
                }

                if (this.WaitForExit)
                {
                    // An exact zero span waits without limit.
                    if (TimeoutSpan.TotalSeconds == 0)
                    {
                        p.WaitForExit();
                    }
                    else
                    {
                        // The span is converted to whole milliseconds, e.g. 30 s gives 30000; a
                        // span above Int32.MaxValue milliseconds makes Convert.ToInt32 throw
                        // OverflowException.
                        if (!p.WaitForExit(Convert.ToInt32(this.TimeoutSpan.TotalMilliseconds)))
                        {
                            // Kill(true) ends the whole process tree. The exception then leaves
                            // through the using block, so the process is disposed and Output keeps
                            // no exit code from this run.
                            p.Kill(true);
                            throw new TimeoutException(String.Format("进程{0}执行超过{1}秒，已终止", p.Id, this.TimeoutSpan.TotalSeconds));
                        }
                        p.WaitForExit(); // 等待异步输出读完
                    }
                }


                this.Output.ProcessExitCode = p.ExitCode;
                this.ProcessId = p.Id;
            }

        }
   
        protected virtual String GetLogConsoleAppCommandName(CmdContext ctx)
        {
            return this.GetConsoleAppCommandName(ctx).ToString();
        }

        /// <summary>
        /// The logging variant calls this again, so GetArgumentString runs twice per console
        /// execution.
        /// </summary>
        protected virtual CommandName GetConsoleAppCommandName(CmdContext ctx)
        {
            return new CommandName { FileName = this.FileName, Argument = GetArgumentString(ctx) };

        }



        #region Execut PSScript
        /// <summary>
        /// Each call opens a fresh runspace and disposes it afterwards; errors from Invoke
        /// propagate to the caller, and the returned objects are the pipeline's output.
        /// </summary>
        public Collection<PSObject> ExecutePSScript(String script)
        {
            Collection<PSObject> print = null;


            using (var runspace = RunspaceFactory.CreateRunspace())
            {
                runspace.Open();
                using (Pipeline pipeline = runspace.CreatePipeline())
                {
                    pipeline.Commands.AddScript(script);


                    print = pipeline.Invoke();
                }
            }
            return print;
        }
        #endregion
        #region GetArgumentString

        /// <summary>
        /// Example: FormattedArgument -s {0} -p {1} with keys server and port holding db1 and 1433
        /// gives -s "db1" -p "1433". A placeholder index beyond the key count makes String.Format
        /// throw FormatException.
        /// </summary>
        private string GetArgumentString(CmdContext ctx)
        {
            var content = new List<Object>();
            foreach (var item in MappToContext)
            {
                content.Add(QuoteArgument(ctx[item]));
            }

            return string.Format(this.FormattedArgument, content.ToArray());
        }

        protected string QuoteArgument(Object value)
        {
            // Convert.ToString turns a null value into an empty string, so a missing value still
            // yields "".
            var text = Convert.ToString(value);
            if (IsPowerShell)
            {
                // The backtick is escaped first so that the backticks added for $ and " are not
                // doubled again; e.g. a$b becomes a`$b.
                text = text.Replace("`", "``").Replace("$", "`$").Replace("\"", "`\"");
            }
            else
            {
                // Command-line quoting: backslashes before a quote are doubled and the quote
                // escaped, so say "hi" becomes say \"hi\".
                text = Regex.Replace(text, @"(\\*)""", "$1$1\\\"");
                // Trailing backslashes are doubled so they cannot escape the closing quote added
                // next; C:\dir\ becomes "C:\dir\\".
                text = Regex.Replace(text, @"(\\+)$", "$1$1");
            }

            // Every value is wrapped in double quotes, even an empty one.
            return String.Format("\"{0}\"", text);
        }

        #endregion


        #region Public Properties
        public ProcessOuput Output { get; private set; }
        /// <summary>
        /// Returns true unconditionally; it does not look at any process.
        /// </summary>
        public bool HasExited
        {
            get
            {
                return true;
            }
        }

        public LineOutputListenerManager Listeners { get; private set; }
        public IResultAssertion ResultAssertion { get; internal set; }

        public TimeSpan TimeoutSpan { get; set; }

        /// <summary>
        /// Holds -1 after a PowerShell run and the real process id after a console run.
        /// </summary>
        public int ProcessId { get; private set; }
        #endregion
    }


}
