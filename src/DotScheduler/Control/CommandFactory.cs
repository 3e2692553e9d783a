/*
 * Maps a command configuration to a concrete command by checking its runtime type.
 */
using System;
namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// 工厂，根据执行命令配置创建具体的命令
    /// </summary>
    public class CommandFactory
    {
        /// <summary>
        /// 基于给定的配置创建具体的命令实例
        /// </summary>
        /// <param name="config">命令配置信息基类，不同类型的命令对应不同的表现各不相同</param>
        /// <returns>命令类的实例结果</returns>
        public static BaseCommand Create(BaseCommandConfig config)
        {
            // Checks run in this order and the first match wins. A config that is both
            // RemoteCommandConfig and BatchCommandConfig becomes a RemoteBatchCommand. Any other
            // type, and null, throws NotImplementedException.
            if (config is RemoteCommandConfig)
                return new RemoteBatchCommand(config as RemoteCommandConfig);
            else if (config is BatchCommandConfig)
                return new BatchCommand(config as BatchCommandConfig);
            else if (config is CommandConfig)
                return new Command(config as CommandConfig);
            else throw new NotImplementedException();
        }
    }
}
