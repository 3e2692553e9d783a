/*
 * Runs single commands end to end against real programs such as /bin/sh, /bin/echo and a
 * PowerShell host. It checks how context values become arguments, how output is captured as
 * CRLF-terminated lines, and how result assertions, timeouts, extractions, error recording and
 * filtered listeners decide what the caller sees. Most tests build a CommandConfig through
 * Helpers, create the command with CommandFactory and run it once against a fresh CmdContext.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Kingdee.BOS.CmdScheduler;
using Xunit;

namespace Kingdee.BOS.CmdScheduler.Tests
{
    public class CommandTests
    {
        [Fact]
        public void ConsoleCommandFromAddedTemplateCapturesOutputAndExitCode()
        {
            // Adds a template at run time so the config can name it by Id;
            // CommandTemplateLib.Current is shared, so the entry stays visible to every later test
            // in the run.
            CommandTemplateLib.Current.AddOrUpdate(new CommandTemplate { Id = "sh-added", Name = "sh", File = "/bin/sh" });
            // With FormatedArgument set, no context mapping is needed; the shell prints two lines
            // and then exits with 3.
            var config = new CommandConfig { CT = "sh-added", FormatedArgument = "-c \"echo first; echo second; exit 3\"" };

            var cmd = Helpers.Run(config, new CmdContext(), out var result);

            // With no assertion configured, a nonzero exit code alone does not make the command
            // fail.
            Assert.True(result);
            // Each captured line ends in \r\n, even though /bin/sh writes only \n.
            Assert.Equal("first\r\nsecond\r\n", cmd.Output.TextOutput.ToString());
            Assert.Equal(3, cmd.Output.ProcessExitCode);
        }

        [Fact]
        public void ContextValuesReachTheProgramQuoted()
        {
            // The value holds quotes, double spaces and $HOME; the expected output shows echo gets
            // it as one literal argument, with nothing expanded or split by a shell.
            var ctx = new CmdContext().AddOrUpdate("msg", "say \"hi\"  to  $HOME");

            var cmd = Helpers.Run(Helpers.Config("echo", "msg"), ctx, out var result);

            Assert.True(result);
            Assert.Equal("say \"hi\"  to  $HOME\r\n", cmd.Output.TextOutput.ToString());
        }

        [Fact]
        public void CommandPastItsTimeoutIsKilledAndFails()
        {
            // The marker is created only if the script outlives the 1-second timeout, so its
            // absence shows the process was killed and not just left running.
            var marker = Path.Combine(Helpers.TempDir(), "late");
            var config = Helpers.Config("sh", "script");
            config.Timeout = 1;
            var ctx = new CmdContext().AddOrUpdate("script", "sleep 2; touch " + marker);

            var cmd = Helpers.Run(config, ctx, out var result);
            // Waits past the script's 2-second sleep, so a surviving process would have had time
            // to create the marker.
            Thread.Sleep(2500);

            Assert.False(result);
            // The timeout is recorded as exactly one unhandled exception and is not thrown to the
            // caller.
            Assert.IsType<TimeoutException>(Assert.Single(cmd.UnhandledExceptions));
            Assert.False(File.Exists(marker));
        }

        [Fact]
        public void MuchErrorOutputDoesNotBlockTheCommand()
        {
            // With text:done, success depends on reading stdout all the way to its last line.
            var config = Helpers.Config("sh", "script", "text:done");
            config.Timeout = 20;
            // Writes about 400,000 bytes to stderr (100000 lines of "err\n"); unless stderr is
            // drained while the command waits, the pipe fills and the script stalls until the
            // 20-second timeout.
            var ctx = new CmdContext().AddOrUpdate("script", "yes err | head -n 100000 >&2; echo done");

            Helpers.Run(config, ctx, out var result);

            Assert.True(result);
        }

        [Fact]
        public void ErrorOfACommandThatContinuesIsStillRecorded()
        {
            var cmd = new Throwing();

            // ContinuedWhenError makes Execute return true even though ExecuteInternal threw, and
            // the exception is still kept in UnhandledExceptions.
            Assert.True(cmd.Execute(new CmdContext()));
            Assert.IsType<InvalidOperationException>(Assert.Single(cmd.UnhandledExceptions));
        }

        /// <summary>
        /// Minimal BaseCommand whose body always throws, so error handling can be observed without
        /// starting a process.
        /// </summary>
        class Throwing : BaseCommand
        {
            public Throwing() { ContinuedWhenError = true; }
            protected override bool ExecuteInternal(CmdContext ctx) { throw new InvalidOperationException("boom"); }
        }

        [Fact]
        public void PowerShellOutputBecomesLinesAndPSObject()
        {
            // The PSOutput extraction with a psobject: expression copies the pipeline result into
            // ctx.PSObject.
            var config = Helpers.Config("ps", "value").Extract("PSOutput", "psobject:");
            // If the value were run as script text, $ps would be expanded; the assertions show it
            // stays literal.
            var ctx = new CmdContext().AddOrUpdate("value", "from $ps");

            var cmd = Helpers.Run(config, ctx, out var result);

            Assert.True(result);
            Assert.Equal("from $ps\r\n", cmd.Output.TextOutput.ToString());
            // Raw pipeline objects are kept alongside the text lines.
            Assert.Equal("from $ps", cmd.Output.PSOutput[0].ToString());
            Assert.Equal("from $ps", ctx.PSObject.BaseObject);
        }

        /// <summary>
        /// The script prints "v1.2 ok" and exits with 4. Regex expressions are matched against the
        /// output, text expressions look for the given text, exitcode takes a comma-separated list
        /// of accepted codes, and an empty assertion accepts any result.
        /// </summary>
        [Theory]
        [InlineData("regex:^v\\d+\\.\\d+", true)]
        [InlineData("regex:^\\d", false)]
        [InlineData("text:v1.2 ok", true)]
        [InlineData("text:failed", false)]
        [InlineData("exitcode:0,4", true)]
        [InlineData("exitcode:0,3", false)]
        [InlineData("", true)]
        public void AssertionsJudgeOutputAndExitCode(string assertion, bool expected)
        {
            var ctx = new CmdContext().AddOrUpdate("script", "echo 'v1.2 ok'; exit 4");

            Helpers.Run(Helpers.Config("sh", "script", assertion), ctx, out var result);

            Assert.Equal(expected, result);
        }

        [Fact]
        public void EmptyExitCodeListIsRefused()
        {
            // An exitcode: with no codes is refused when the command is created, before it ever
            // runs.
            Assert.Throws<ApplicationException>(() => CommandFactory.Create(Helpers.Config("sh", "script", "exitcode:")));
        }

        [Fact]
        public void ExtractionsPutValuesInTheContext()
        {
            // Expressions are separated by newlines: a kind (text or regex), then optional
            // startwith and endwith lines, each followed by its marker. For "id=7; version=1.5;
            // build 2024", version gets what lies between "version=" and ";", name gets what comes
            // before the first "=", build gets the first four digits, and missing gets nothing
            // because its start marker never appears.
            var config = Helpers.Config("sh", "script")
                .Extract("version", "text:\nstartwith:\nversion=\nendwith:\n;\n")
                .Extract("name", "text:\nendwith:\n=\n")
                .Extract("build", "regex:\\d{4}")
                .Extract("missing", "text:\nstartwith:\nnot there\nendwith:\n;\n");
            var ctx = new CmdContext().AddOrUpdate("script", "echo 'id=7; version=1.5; build 2024'");

            Helpers.Run(config, ctx, out var result);

            // An extraction that finds nothing does not make the command fail.
            Assert.True(result);
            Assert.Equal("1.5", ctx["version"]);
            Assert.Equal("id", ctx["name"]);
            Assert.Equal("2024", ctx["build"]);
            Assert.Null(ctx["missing"]);
        }

        [Fact]
        public void ListenersGetEachLineTheirFilterKeeps()
        {
            // Listeners are attached before Execute; each one gets every output line except those
            // its own Filter returns true for.
            var cmd = (Command)CommandFactory.Create(Helpers.Config("sh", "script"));
            var all = new OutputListenerNull();
            var filtered = new OutputListenerNull { Filter = new DropLines("debug") };
            var allLines = new List<string>();
            var keptLines = new List<string>();
            all.WriteLine += (s, e) => allLines.Add(e.Line);
            filtered.WriteLine += (s, e) => keptLines.Add(e.Line);
            cmd.Listeners.AddListeners(all);
            cmd.Listeners.AddListeners(filtered);

            cmd.Execute(new CmdContext().AddOrUpdate("script", "echo one; echo debug two; echo three"));

            Assert.Equal(new[] { "one", "debug two", "three" }, allLines);
            Assert.Equal(new[] { "one", "three" }, keptLines);
        }

        /// <summary>
        /// Filter that holds back any line containing the given word.
        /// </summary>
        class DropLines : IOutputFilter
        {
            readonly string word;
            public DropLines(string word) { this.word = word; }
            public bool BeFiltrated(string ouput) { return ouput.Contains(word); }
        }
    }
}
