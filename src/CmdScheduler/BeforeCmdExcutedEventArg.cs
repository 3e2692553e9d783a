/*
 * Event data passed before a command runs, naming that command and carrying the Skip flag for
 * handlers.
 */
using System;

namespace Kingdee.BOS.CmdScheduler
{
    public class BeforeCmdExcutedEventArg:EventArgs
    {
        public BeforeCmdExcutedEventArg(BaseCommand command)
        {
            this.Command = command;
        }
        public BaseCommand Command { get; private set; }
        /// <summary>
        /// 为true时跳过该命令执行
        /// </summary>
        public Boolean Skip { get; set; }
    }
}
