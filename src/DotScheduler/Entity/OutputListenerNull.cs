/*
 * Provides a line output listener that passes each written line to WriteLine subscribers in a
 * ListenerEventArg, plus the event-argument type that carries the line.
 */
using System;

namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// 将命令的输出通知到某个对象
    /// </summary>
    public class OutputListenerNull : LineOutputListener
    {
        public OutputListenerNull()
        {
            filter = OutputFilterNull.Default;
        }

        OutputFilterNull filter = null;
        public override IOutputFilter Filter { get; set; }

        /// <summary>
        /// With no subscribers the line is dropped. Handlers run synchronously on the thread that
        /// writes the line.
        /// </summary>
        protected override void WriteInternal(string line)
        {
            if (WriteLine != null)
            {
                WriteLine(this, new ListenerEventArg(line));
            }
        }

        /// <summary>
        /// 写行事件
        /// </summary>
        public event EventHandler<ListenerEventArg> WriteLine;
    }

    /// <summary>
    /// 通知指定的参数，传送的值为一行输出
    /// </summary>
    public class ListenerEventArg : EventArgs
    {
        public ListenerEventArg(string line)
        {
            Line = line;
        }
        string line;
        public string Line
        {
            get { return line; }
            set { line = value; }
        }
    }
}
