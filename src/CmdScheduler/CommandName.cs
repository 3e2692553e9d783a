/*
 * Pairs an executable path with its argument string; ToString joins them with one space, giving
 * the text logged before a console run.
 */
using System;
using System.Diagnostics.Contracts;

namespace Kingdee.BOS.CmdScheduler
{
    public class CommandName
    {
        public string FileName { get; set; }
        public string Argument { get; set; }
        public override String ToString()
        {
            Contract.Ensures(Contract.Result<string>() != null);
            return String.Format("{0} {1}", this.FileName, this.Argument);
        }
    }
}
