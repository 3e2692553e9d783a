/*
 * Runs a task flow from an XML file named on the command line. It reads the config and opens a log
 * under the program's log folder, then fills a context from key=value arguments. It runs the flow
 * while printing progress, then prints the value stored under each extraction content key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// 宿主程序示例：读取任务流程，建立日志，执行流程并输出取到的值
    /// 用法：Example &lt;taskflow.xml&gt; [key=value ...]
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // With no arguments it prints usage and exits with code 1.
            if (args.Length == 0)
            {
                Console.WriteLine("用法: Example <taskflow.xml> [key=value ...]");
                return 1;
            }

            var config = TaskFlowConfig.ReadFromFile(args[0]);
            var logConfig = new LogConfig { LogDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log"), ConsoleReason = LogEntryReason.None };
            // The log name falls back to "taskflow" when the config has no Id.
            using (var log = logConfig.CreateLogerForBuild(config.Id ?? "taskflow"))
            {
                var flow = TaskFlow.Build(config, log);
                var ctx = new CmdContext();
                foreach (var arg in args.Skip(1))
                {
                    // A limit of 2 keeps later '=' in the value: "a=b=c" gives key "a" and value
                    // "b=c"; an argument without '=' gets an empty value.
                    var pair = arg.Split(new[] { '=' }, 2);
                    ctx.AddOrUpdate(pair[0], pair.Length > 1 ? pair[1] : "");
                }
                flow.ProgressChanged += (s, e) => Console.WriteLine("{0}% {1}", e.ProgressPercentage, e.Message);

                flow.Execute(ctx);

                // Distinct prints each key once even when several actions share it.
                foreach (var key in ContentKeys(config.Commands).Distinct())
                {
                    var output = ctx[key] as ProcessOuput;
                    // Process output is printed as its PSOutput items joined by commas.
                    Console.WriteLine("{0}={1}", key, output != null ? string.Join(",", output.PSOutput) : ctx[key]);
                }
            }
            return 0;
        }

        /// <summary>
        /// Recurses into batch commands, yielding content keys in command order.
        /// </summary>
        static IEnumerable<string> ContentKeys(IEnumerable<BaseCommandConfig> commands)
        {
            foreach (var command in commands)
            {
                var batch = command as BatchCommandConfig;
                var keys = batch != null ? ContentKeys(batch.Commands)
                    : ((CommandConfig)command).ExtractActions.Select(a => a.ContentKey);
                foreach (var key in keys) yield return key;
            }
        }
    }
}
