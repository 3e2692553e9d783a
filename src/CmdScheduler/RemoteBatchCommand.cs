/*
 * Batch that adds one RemoteCommand for each item returned by GetAllRunAtServer, all sharing the
 * same config, while keeping the base batch defaults such as parallel execution.
 */
using System;
using System.Diagnostics.Contracts;

namespace Kingdee.BOS.CmdScheduler
{
    public class RemoteBatchCommand : BatchCommand
    {
        public RemoteBatchCommand(RemoteCommandConfig config)
        {
            Contract.Requires<ArgumentNullException>(config != null);

            this.CommandName = config.Name;
            foreach (var item in config.GetAllRunAtServer())
            {
                Add(new RemoteCommand(config, item));
            }
        }
    }
}
