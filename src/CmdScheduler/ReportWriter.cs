/*
 * File log writer that passes on only entries marked NeedReport and silently drops every other
 * entry.
 */
namespace Kingdee.BOS.CmdScheduler
{
    public class ReportWriter : FileLogWriter
    {
        public ReportWriter(string path)
            : base(path, true)
        { 
        }

        public override void WriteLog(LogEntry entry)
        {
            if (entry.NeedReport)base.WriteLog(entry);
        }
    }
}
