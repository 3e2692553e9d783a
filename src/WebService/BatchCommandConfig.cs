/*
 * A command configuration serialized as a BatchCommand element holding an ordered list of
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Kingdee.BOS.CmdScheduler
{
     [Serializable]
    [XmlRoot("BatchCommand")]
    public class BatchCommandConfig : BaseCommandConfig
    {
        public List<CommandConfig> Commands = new List<CommandConfig>();
    }
}
