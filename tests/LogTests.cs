/*
 * Checks how a task flow's log entries are divided between the log file, the console and the
 * report file. It also checks how LogReason filters the file, and which default log file a flow
 * writes when it is built without a Log.
 */
using System;
using System.IO;
using Kingdee.BOS.CmdScheduler;
using Xunit;

namespace Kingdee.BOS.CmdScheduler.Tests
{
    /// <summary>
    /// Parallel runs are turned off for this collection because one test swaps Console.Out, which
    /// the whole process shares.
    /// </summary>
    [CollectionDefinition("Console", DisableParallelization = true)]
    public class ConsoleCollection { }

    [Collection("Console")]
    public class LogTests
    {
        [Fact]
        public void BuildLogSplitsEntriesByReasonAndReport()
        {
            var dir = Helpers.TempDir();
            // CreateLogerForBuild names its files after "task": task.log holds the entries and
            // task.report.log holds the reports.
            var log = new LogConfig { LogDirectory = dir }.CreateLogerForBuild("task");
            var config = new TaskFlowConfig { Name = "logged" };
            config.Commands.Add(Helpers.Config("echo", "msg"));
            var console = new StringWriter();
            var stdout = Console.Out;
            // Console output is captured so the test can see which entries also reach the console;
            // the finally block puts it back even if the flow throws.
            Console.SetOut(console);
            try
            {
                TaskFlow.Build(config, log).Execute(new CmdContext().AddOrUpdate("msg", "output-line"));
                log.WriteReport(LogEntryReason.Warning, "report-entry");
            }
            finally
            {
                Console.SetOut(stdout);
            }

            var logText = File.ReadAllText(Path.Combine(dir, "task.log"));
            Assert.Contains("output-line", logText);
            Assert.Contains("开始任务流程logged", logText);
            // Command output is written only to the file, while the entry carrying the flow name
            // also reaches the console.
            Assert.DoesNotContain("output-line", console.ToString());
            Assert.Contains("开始任务流程logged", console.ToString());
            Assert.Contains("report-entry", console.ToString());
            // Each report line is compared from just after its first ": ", which drops the prefix
            // the writer adds, so exactly one line must hold the warning text as it was written.
            Assert.Equal(new[] { "警告：report-entry" }, Array.ConvertAll(File.ReadAllLines(Path.Combine(dir, "task.report.log")), l => l.Substring(l.IndexOf(": ") + 2)));
        }

        [Fact]
        public void LogReasonFiltersTheLogFile()
        {
            var dir = Helpers.TempDir();
            // With LogReason set to Warning, the Info entry is kept out of the file and the
            // Warning entry is written.
            var log = new LogConfig { LogDirectory = dir, LogReason = LogEntryReason.Warning, ConsoleReason = LogEntryReason.Error }.CreateLogerForBuild("task");

            log.WriteInfo("info-entry");
            log.WriteWarning("warning-entry");

            var logText = File.ReadAllText(Path.Combine(dir, "task.log"));
            Assert.DoesNotContain("info-entry", logText);
            Assert.Contains("warning-entry", logText);
        }

        [Fact]
        public void BuildWithoutLogWritesTheDefaultLogFile()
        {
            // LogFileFactory.LogDirectory is static, so this change applies to every later default
            // log in the process.
            LogFileFactory.LogDirectory = Helpers.TempDir();
            var config = new TaskFlowConfig { Name = "defaultlog" };
            config.Commands.Add(Helpers.Config("echo", "msg"));

            TaskFlow.Build(config).Execute(new CmdContext().AddOrUpdate("msg", "to-default-log"));

            // The default file is named after the flow, followed by 1 and .txt.
            Assert.Contains("to-default-log", File.ReadAllText(Path.Combine(LogFileFactory.LogDirectory, "defaultlog1.txt")));
        }
    }
}
