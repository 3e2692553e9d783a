/*
 * Holds logging settings and builds a Log with three writers for a task: a file log, a report log
 * and a console writer. Both log files live in LogDirectory and take their names from the task id.
 * The console reason defaults to Info, and the file log's reason defaults to None.
 */
using System;
using System.IO;

namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// 日志配置，创建控制台日志，文件日志，报告跟踪日志
    /// </summary>
    [Serializable]
    public class LogConfig
    {
        public LogConfig()
        {
            this.ConsoleReason = LogEntryReason.Info;
            this.LogReason = LogEntryReason.None;
        }

        private string reportPath;
        /// <summary>
        /// 控制台日志记录原因
        /// </summary>
        public LogEntryReason ConsoleReason{get;set;}

        /// <summary>
        /// 程序日志记录原因
        /// </summary>
        public LogEntryReason LogReason { get; set; }

        string logfileExt = ".log";
        string reportfileExt = ".report.log";

        /// <summary>
        /// 日志报告文件路径
        /// </summary>
        public string LogDirectory { get; set; }

        /// <summary>
        /// 根据日志配置信息，创建日志程序实例
        /// </summary>
        /// <param name="taskId">使用临时文件名称的方式创建日志文件</param>
        /// <returns></returns>
        public Log CreateLogerForBuild(string taskId)
        {
            string logpath = taskId + logfileExt;
            string reportfile = taskId + reportfileExt;
            // The file log appends to any existing file. Task id 'build1' gives build1.log and
            // build1.report.log under LogDirectory.
            Log loger = new Log(new FileLogWriter(
                Path.Combine(LogDirectory, logpath), true) { LogReason = this.LogReason });
            loger.AddLogWriter(new ConsoleWriter { LogReason = this.ConsoleReason });

            //增加报告日志
            reportPath = Path.Combine(LogDirectory, reportfile);
            loger.AddLogWriter(new ReportWriter(reportPath));
            return loger;
        }

        public string DefaultReportLogFile
        {
            get
            {
                return this.reportPath;
            }
        }
    }
}
