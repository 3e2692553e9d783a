/*
 * Runs a configured command on another server with the configured user and password. Console
 * commands are wrapped in a winrs call around the command line the base class builds. PowerShell
 * commands become a call to app_data\ps\invokeremote.ps1 with the server, the base script, the
 * user and the password. The log variants build the same text with the password replaced by
 * asterisks.
 */
using System;
using System.Diagnostics.Contracts;

namespace Kingdee.BOS.CmdScheduler
{
    internal class RemoteCommand : Command
    {
        static string invokeremote_ps;
        string UserName;
        string Password;
        string RunAt;
        static RemoteCommand()
        {
            var dir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "app_data\\ps");
             invokeremote_ps = System.IO.Path.Combine(dir, "invokeremote.ps1");
        }

        public RemoteCommand(RemoteCommandConfig config,string svr)
            : base(config)
        {
            RunAt = svr;
            this.UserName = config.User;
            this.Password = config.Password;
        }

        protected override CommandName GetConsoleAppCommandName(CmdContext ctx)
        {
            return GetCmdLine(ctx);
        }

        CommandName GetCmdLine(CmdContext ctx, bool islog = false)
        {
            string pwd;
            if (islog) pwd = "*************";
            else
                pwd = this.Password;
            var sub=base.GetConsoleAppCommandName(ctx);
            // The server, user, password and inner command line follow -r:, -u: and -p: in that
            // order; only the server is passed without QuoteArgument.
            return new CommandName()
            {
                FileName ="winrs",
                Argument = string.Format("-r:{0} -u:{1} -p:{2} {3}",this.RunAt,QuoteArgument(this.UserName),QuoteArgument(pwd),QuoteArgument(sub))
            };
        }

        protected override string GetLogConsoleAppCommandName(CmdContext ctx)
        {
            return GetCmdLine(ctx, true).ToString();
        }

        protected override string GetLogPSScript(CmdContext ctx)
        {
            return GetPS(ctx, true);
        }

        protected override string GetPSScript(CmdContext ctx)
        {
            return GetPS(ctx);
        }

        string GetPS(CmdContext ctx, bool islog = false)
        {
            string pwd;
            if (islog) pwd = "*************";
            else
                pwd = this.Password;
            var ps = base.GetPSScript(ctx);
            // The script arguments run path, server, script, user, password; the base script is
            // inserted as it is, while the other four values go through QuoteArgument.
            return string.Format("& {0} {1} {2} {3} {4}", QuoteArgument(invokeremote_ps), QuoteArgument(RunAt), ps, QuoteArgument(this.UserName), QuoteArgument(pwd));
        }

    }
}
