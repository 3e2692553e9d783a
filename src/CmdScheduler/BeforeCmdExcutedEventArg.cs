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
    }
}
