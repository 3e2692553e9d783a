/*
 * Checks remote commands, which run a template once for each target server through winrs. One test
 * runs a flow and reads the output from each server along with the log; the other saves a flow and
 * a template library to XML, reads them back, and sees which servers remain.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Kingdee.BOS.CmdScheduler;
using Xunit;

namespace Kingdee.BOS.CmdScheduler.Tests
{
    public class RemoteTests
    {
        [Fact]
        public void RemoteCommandRunsOncePerServerThroughWinrsWithPasswordMasked()
        {
            var dir = Helpers.TempDir();
            var config = new TaskFlowConfig { Name = "remote" };
            // The config names two servers, yet three runs are expected: the template adds srv2,
            // and srv1, which appears in both lists, runs only once.
            config.Commands.Add(new RemoteCommandConfig { CT = "remote", MappToContextString = "msg", User = "admin", Password = "secret-pw", RunAtServersString = "srv3;srv1" });
            var log = new Log(new FileLogWriter(Path.Combine(dir, "remote.log")));
            var flow = TaskFlow.Build(config, log);
            BatchCommand remote = null;
            // PreExcute hands over the command about to run; the remote config becomes a
            // BatchCommand with one child per server.
            flow.PreExcute += (s, e) => remote = (BatchCommand)e.Command;

            flow.Execute(new CmdContext().AddOrUpdate("msg", "hello-remote"));

            Assert.Equal(new[] { "hello-remote\r\n", "hello-remote\r\n", "hello-remote\r\n" }, remote.Select(c => c.Output.TextOutput.ToString()));
            var logText = File.ReadAllText(Path.Combine(dir, "remote.log"));
            // The password never appears in the log; each winrs line shows asterisks in its place.
            Assert.DoesNotContain("secret-pw", logText);
            foreach (var server in new[] { "srv1", "srv2", "srv3" })
                Assert.Contains("winrs -r:" + server + " -u:\"admin\" -p:\"*************\"", logText);
        }

        [Fact]
        public void SavedRemoteCommandWithoutServersRunsOnlyOnTemplateServers()
        {
            var file = Path.Combine(Helpers.TempDir(), "flow.xml");
            var config = new TaskFlowConfig { Name = "remote" };
            config.Commands.Add(new RemoteCommandConfig { CT = "remote" });
            // Saving and reading back checks that an empty server list survives the XML round
            // trip.
            config.Save(file);

            var read = (RemoteCommandConfig)TaskFlowConfig.ReadFromFile(file).Commands[0];
            var serializer = new XmlSerializer(typeof(CommandTemplateLib));
            var saved = new StringWriter();
            serializer.Serialize(saved, CommandTemplateLib.Current);
            var templates = (CommandTemplateLib)serializer.Deserialize(new StringReader(saved.ToString()));

            // With no servers of its own, the command read back runs on the template's srv1 and
            // srv2.
            Assert.Equal(new[] { "srv1", "srv2" }, read.GetAllRunAtServer().OrderBy(s => s));
            // Sending the library through XmlSerializer and back must not add servers to a
            // template that has none.
            Assert.Empty(templates["echo"].RunAtServers);
        }
    }
}
