/*
 * Shared builders for the tests: a CommandConfig from a template name, a fluent way to add
 * extractions, a single call that creates and runs a command and returns the concrete Command, and
 * a fresh scratch directory.
 */
using System;
using System.IO;
using Kingdee.BOS.CmdScheduler;

namespace Kingdee.BOS.CmdScheduler.Tests
{
    static class Helpers
    {
        /// <summary>A command config of a template in data/CommandTemplateLib.xml.</summary>
        public static CommandConfig Config(string ct, string mapToContext = null, string assertion = null)
        {
            var config = new CommandConfig { CT = ct, ResultAssertion = assertion };
            // MappToContextString is set only when a mapping is given.
            if (mapToContext != null) config.MappToContextString = mapToContext;
            return config;
        }

        public static CommandConfig Extract(this CommandConfig config, string key, string expression)
        {
            config.ExtractActions.Add(new ExtractActionConfig { ContentKey = key, Expression = expression });
            return config;
        }

        public static Command Run(CommandConfig config, CmdContext ctx, out bool result)
        {
            // The cast needs the config to produce a plain Command, so batch configs go through
            // CommandFactory directly.
            var cmd = (Command)CommandFactory.Create(config);
            result = cmd.Execute(ctx);
            return cmd;
        }

        public static string TempDir()
        {
            // A new GUID on every call keeps tests that run in parallel from sharing a directory.
            var dir = Path.Combine(Path.GetTempPath(), "cmdscheduler-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
