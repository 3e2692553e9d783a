/*
 * Receives log entries, and can be flushed and closed.
 */
namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// 日志输出的目标
    /// </summary>
    public interface ILogWriter
    {
        void WriteLog(LogEntry entry);

        void Flush();

        void Close();
    }
}
