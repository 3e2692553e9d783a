/*
 * Writes log entries to the console, either all of them or only those whose type matches the
 * reason flags. Also defines a simpler writer that keeps a formatted copy of every entry in
 * memory.
 */
using System;
using System.Text;

namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// 将日志写入到控制台，<@>是线程安全的,内部这里使用锁机制来完成写入控制台，加锁是为了保证日志的时间顺序一致性
    /// 与logLogger一起工作良好,日志输出区分命令输出和系统输出；
    /// 控制台的输出的顺序可能打乱
    /// </summary>
    public sealed class ConsoleWriter : LogWriter
    {

        #region override methods
        static object syncObj = new object();
        /// <summary>
        /// 将<paramref name="entry"/>写入指定的日志位置
        /// </summary>
        /// <param name="entry"></param>
        public override void WriteLog(LogEntry entry)
        {
            // A LogReason of zero means no filtering. Otherwise the entry type and LogReason must
            // share a flag. The static lock serializes writes across all instances.
            if (this.LogReason == 0 || ((entry.EntryType & this.LogReason) != 0))
                lock (syncObj)
                     System.Console.Out.WriteLine(entry.ToString());
        }

        #endregion
    }

    /// <summary>
    /// content writer to console
    /// </summary>
    public class ConsoleLogWriter : ILogWriter
    {
        public StringBuilder sb = new StringBuilder();
        public void WriteLog(LogEntry entry)
        {
            // sb stores each entry as [time]reason:message, with the time in general date/time
            // format. The console line instead uses entry.ToString().
            sb.AppendLine(string.Format("[{0}]{1}:{2}",
                    entry.EntryTime.ToString("G"),
                    entry.EntryReason,
                    entry.Messsage));
            Console.Out.WriteLine(entry.ToString());
        }
        public void Flush() { }
        public void Close() { }
    }
}
