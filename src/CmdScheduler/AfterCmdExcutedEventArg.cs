/*
 * Event data naming the command that has just executed, with a Cancelled flag that handlers can
 * set.
 */
using System;

namespace Kingdee.BOS.CmdScheduler
{
    public class AfterCmdExcutedEventArg:EventArgs
    {
        public AfterCmdExcutedEventArg(BaseCommand command)
        {
            this.Command = command;
        }
        public BaseCommand Command { get; private set; }
        public Boolean Cancelled { get; set; }

    }
}
