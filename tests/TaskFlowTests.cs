/*
 * Checks how a TaskFlow runs its commands: template defaults, XML round trips of flow files,
 * ordered runs with progress reports, stopping at a failed assertion, the PreExcute and CmdExcuted
 * hooks that can skip a command or cancel the flow, recovery after a handler throws, the
 * asynchronous StartExcecute, and batch commands. Step builds an sh command with its script
 * inline, and Build adds a PreExcute handler that records the name of each command about to run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Kingdee.BOS.CmdScheduler;
using Xunit;

namespace Kingdee.BOS.CmdScheduler.Tests
{
    public class TaskFlowTests
    {
        static CommandConfig Step(string name, string script, string assertion = null)
        {
            var config = Helpers.Config("sh", assertion: assertion);
            config.Name = name;
            // The script is wrapped in double quotes after -c, so scripts passed to Step must not
            // contain double quotes themselves.
            config.FormatedArgument = "-c \"" + script + "\"";
            return config;
        }

        static TaskFlow Build(List<string> ran, params BaseCommandConfig[] commands)
        {
            var config = new TaskFlowConfig { Name = "test" };
            config.Commands.AddRange(commands);
            var flow = TaskFlow.Build(config, new Log());
            // PreExcute fires even for a command that a later handler skips, so ran lists
            // attempted commands, not completed ones.
            flow.PreExcute += (s, e) => ran.Add(e.Command.CommandName);
            return flow;
        }

        [Fact]
        public void CommandTakesFileArgumentAndTimeoutFromItsTemplate()
        {
            // The shared library loads its templates from the data file, and echo points to
            // /bin/echo.
            Assert.Equal("/bin/echo", CommandTemplateLib.Current["echo"].File);

            var cmd = (Command)CommandFactory.Create(Helpers.Config("echo"));
            var own = Helpers.Config("echo");
            own.FormatedArgument = "-n {0}";
            own.Timeout = 5;
            var ownCmd = (Command)CommandFactory.Create(own);

            // Without settings of its own, a command takes the template's argument pattern {0}, a
            // 30-second timeout and the template name as CommandName; its own FormatedArgument and
            // Timeout take precedence over the template's.
            Assert.Equal(("/bin/echo", "{0}", 30.0, "echo"), (cmd.FileName, cmd.FormattedArgument, cmd.TimeoutSpan.TotalSeconds, cmd.CommandName));
            Assert.Equal(("-n {0}", 5.0), (ownCmd.FormattedArgument, ownCmd.TimeoutSpan.TotalSeconds));
        }

        [Fact]
        public void FlowXmlSurvivesSaveAndRead()
        {
            var dir = Helpers.TempDir();
            var file = Path.Combine(dir, "flow.xml");
            // Element and attribute names in the XML differ from the property names
            // (MappToContext, UserName, RunAtServers), so the test fixes the mapping in both
            // directions.
            File.WriteAllText(file, @"<TaskFlow Id='f1' Name='flow'>
  <Command Name='first' CT='echo' MappToContext='a;b' ResultAssertion='text:ok'>
    <ExtractAction ContentKey='v'><Expression><![CDATA[text:
startwith:
<v>
endwith:
</v>
]]></Expression></ExtractAction>
  </Command>
  <BatchCommand Name='batch'>
    <Commands>
      <CommandConfig CT='sh' ResultAssertion='exitcode:0' />
      <CommandConfig CT='echo' />
    </Commands>
  </BatchCommand>
  <RemoteCommand CT='remote' UserName='u' Password='p' RunAtServers='s1;s2' />
</TaskFlow>");

            // Read, save and read again must give the same config, so every assertion is run on
            // both results.
            var first = TaskFlowConfig.ReadFromFile(file);
            first.Save(Path.Combine(dir, "saved.xml"));
            var again = TaskFlowConfig.ReadFromFile(Path.Combine(dir, "saved.xml"));

            foreach (var config in new[] { first, again })
            {
                Assert.Equal(("f1", "flow", 3), (config.Id, config.Name, config.Commands.Count));
                var cmd = Assert.IsType<CommandConfig>(config.Commands[0]);
                Assert.Equal(new[] { "a", "b" }, cmd.MapToContext);
                Assert.Equal("text:ok", cmd.ResultAssertion);
                // The CDATA keeps the expression's newlines intact, including the last one.
                Assert.Equal("text:\nstartwith:\n<v>\nendwith:\n</v>\n", cmd.ExtractActions.Single().Expression);
                var batch = Assert.IsType<BatchCommandConfig>(config.Commands[1]);
                Assert.Equal(new[] { "sh", "echo" }, batch.Commands.Select(c => c.CT));
                var remote = Assert.IsType<RemoteCommandConfig>(config.Commands[2]);
                Assert.Equal(("u", "p", "s1;s2"), (remote.User, remote.Password, remote.RunAtServersString));
            }
        }

        [Fact]
        public void FlowRunsCommandsInOrderAndCanRunAgain()
        {
            var ran = new List<string>();
            // The extraction runs as part of the last step, so the selector passed to Execute can
            // read the value from the context.
            var last = Step("c", "echo result=42").Extract("result", "regex:\\d+");
            var flow = Build(ran, Step("a", "true"), Step("b", "true"), last);
            var progress = new List<int>();
            flow.ProgressChanged += (s, e) => progress.Add(e.ProgressPercentage);

            var result = flow.Execute(new CmdContext(), ctx => ctx["result"]);
            flow.Execute(new CmdContext());

            Assert.Equal("42", result);
            Assert.Equal(new[] { "a", "b", "c", "a", "b", "c" }, ran);
            // Four reports for three commands: 0, then i/3 of 100 rounded, so 33.3 becomes 33 and
            // 66.7 becomes 67; the second run starts again from 0.
            Assert.Equal(new[] { 0, 33, 67, 100, 0, 33, 67, 100 }, progress);
        }

        [Fact]
        public void FlowStopsAtTheFirstFailedAssertion()
        {
            var ran = new List<string>();
            // b prints "bad", so its text:ok assertion fails and c never starts.
            var flow = Build(ran, Step("a", "echo ok", "text:ok"), Step("b", "echo bad", "text:ok"), Step("c", "true"));

            flow.Execute(new CmdContext());

            Assert.Equal(new[] { "a", "b" }, ran);
        }

        [Fact]
        public void SkippedCommandDoesNotRunAndCancelledCmdExcutedStopsTheFlow()
        {
            var ran = new List<string>();
            var done = new List<string>();
            var flow = Build(ran, Step("a", "exit 1", "exitcode:0"), Step("b", "true"), Step("c", "true"));
            // a is skipped, so its exit 1 never fails the flow, and no CmdExcuted is raised for
            // it.
            flow.PreExcute += (s, e) => e.Skip = e.Command.CommandName == "a";
            // Setting Cancelled in CmdExcuted stops the flow after the current command, so c never
            // runs.
            flow.CmdExcuted += (s, e) => { done.Add(e.Command.CommandName); e.Cancelled = true; };

            flow.Execute(new CmdContext());

            Assert.Equal(new[] { "a", "b" }, ran);
            Assert.Equal(new[] { "b" }, done);
        }

        [Fact]
        public void FlowCanRunAgainAfterAHandlerThrows()
        {
            var ran = new List<string>();
            var flow = Build(ran, Step("a", "true"));
            var fail = true;
            // The handler throws only on the first run; the exception reaches the caller, and the
            // flow must still be able to run again afterwards.
            flow.CmdExcuted += (s, e) => { if (fail) { fail = false; throw new InvalidOperationException(); } };

            Assert.Throws<InvalidOperationException>(() => flow.Execute(new CmdContext()));
            flow.Execute(new CmdContext());

            Assert.Equal(new[] { "a", "a" }, ran);
        }

        [Fact]
        public async Task StartExcecuteCallsBackWithTheResult()
        {
            var flow = Build(new List<string>(), Step("a", "echo id=7").Extract("id", "regex:\\d"));
            var done = new TaskCompletionSource<AsyncResult<object>>();

            // StartExcecute reports completion through the callback, so the test waits on a
            // TaskCompletionSource with a 30-second limit.
            flow.StartExcecute<object>(new CmdContext(), ctx => ctx["id"], r => done.SetResult(r));
            var result = await done.Task.WaitAsync(TimeSpan.FromSeconds(30));

            Assert.True(result.IsCompleted);
            Assert.Equal("7", result.Result);
        }

        [Fact]
        public void BatchRunsAllItsCommandsAndFailsWhenOneFails()
        {
            var config = new BatchCommandConfig { Name = "batch" };
            // b exits with 2 against an exitcode:0 assertion, yet c still runs: the batch does not
            // stop at a failure but returns false overall.
            config.Commands.AddRange(new[] { Step("a", "echo a"), Step("b", "echo b; exit 2", "exitcode:0"), Step("c", "echo c") });

            var batch = (BatchCommand)CommandFactory.Create(config);
            var result = batch.Execute(new CmdContext());

            Assert.False(result);
            Assert.Equal(new[] { "a\r\n", "b\r\n", "c\r\n" }, batch.Select(c => c.Output.TextOutput.ToString()));
            // Removing the failing step makes the same config succeed, which shows the false
            // result came from b.
            config.Commands.RemoveAt(1);
            Assert.True(CommandFactory.Create(config).Execute(new CmdContext()));
        }
    }
}
