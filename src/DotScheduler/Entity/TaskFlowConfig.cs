/*
 * Describes a task flow for XML serialization under a taskflow root. It holds a name, the commands
 * to run in order, an interrupt time in minutes, where 0 means no timeout, and a last-modified
 * time for the configuration file.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Xml.Serialization;
namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// 任务流程配置
    /// </summary>
    [Serializable]
    [XmlRoot("taskflow")]
    public class TaskFlowConfig
    {
        /// <summary>
        /// DateTime.MinValue stands for a time that was never set. As a public read/write property
        /// it is serialized as an element.
        /// </summary>
        private DateTime lastModifiedTime = DateTime.MinValue;
        /// <summary>
        /// 获取配置文件上次修改时间
        /// </summary>
        public DateTime LastModifiedTime
        {
            get
            {
                return lastModifiedTime;
            }
            set
            {
                this.lastModifiedTime = value;
            }
        }
        /// <summary>
        /// 任务流程名称：给人阅读的
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }
        /// <summary>
        /// 命令集合，命令顺序执行
        /// </summary>
        [XmlArray("Commands")]
        [XmlArrayItem("BaseCommandConfig")]
        public List<BaseCommandConfig> Commands { get; set; }
        /// <summary>
        /// 任务流程中断时间，如果为0表示不设置超时
        /// </summary>
        [XmlAttribute]
        public double InterruptMinute { get; set; }
    }
}
