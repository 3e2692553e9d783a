/*
 * Writes log entries as text lines to a file through a StreamWriter, keeping only entries whose
 * type shares a flag with LogReason. Open must be called first, either on the path with the chosen
 * append mode and encoding, or on a supplied FileStream. Entries stay in the StreamWriter buffer
 * until Flush or Close. A helper builds a dated log path in the TEMP directory.
 */
using System;
using System.Diagnostics.Contracts;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// logwriter to file，thread unsafe;当调用flush时才将数据写入目标文件，在此之前所有的条目仅仅只是写入到streamwriter的缓存中
    /// It's implenmented by call <see cref="StreamWriter"/> class.
    /// </summary>
    public class FileLogWriter : LogWriter
    {
        #region  ctors
        /// <summary>
        /// 字符编码采用不带BOM的UTF8
        /// </summary>
        /// <param name="logFilePath"></param>
        public FileLogWriter(string logFilePath)
            : this(logFilePath, false) { }

        /// <summary>
        /// Defaults to UTF-8 without a byte-order mark.
        /// </summary>
        public FileLogWriter(string logFilePath, bool append)
            : this(logFilePath, new UTF8Encoding(false), append) { }

        public FileLogWriter(string logFilePath, Encoding encoding, bool append)
        {
            // A path is required even if the writer is later opened on a FileStream.
            Contract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(logFilePath));
            this.logFilePath = logFilePath;
            this.encoding = encoding;
            this.append = append;
        }
        #endregion

        #region override of logwriter
        private string logFilePath;
        private Encoding encoding;
        private bool append;
        private StreamWriter logWriter = null;

        /// <summary>
        /// 将<paramref name="entry"/>写到日志文件中，如果entry中的reson与配置中的reson不匹配则忽略这次日志记录
        /// 该方法间接调用streamwrite方法，不影响streamwriter的autoflush属性配置
        /// </summary>
        /// <param name="entry"></param>
        public override void WriteLog(LogEntry entry)
        {
            // Unlike ConsoleWriter, a LogReason of zero drops every entry. Open must come first,
            // because logWriter starts as null.
            if ((entry.EntryType & this.LogReason) != 0)
                logWriter.WriteLine(entry.ToString());
        }

        public override void Open(FileStream fs)
        {
            // The StreamWriter wraps the given stream, and Close closes that stream as well.
            logWriter = new StreamWriter(fs, this.encoding);
        }
        public override void Open()
        {
            logWriter = new StreamWriter(logFilePath, append, encoding);
        }


        /// <summary>
        /// Flushes buffered entries, then closes the writer and its file.
        /// </summary>
        public override void Close()
        {
            Flush();
            logWriter.Close();
        }

        public override void Flush()
        {
            logWriter.Flush();
        }
        #endregion
    }

    /// <summary>
    /// 创建日志文件工厂
    /// </summary>
    public class LogFileFactory
    {
        public static string Create(string taskName)
        {
            // Builds a path in the directory named by the TEMP variable from the task name and
            // today's long date in the current culture. The file name therefore changes daily and
            // varies with culture.
            string path = Environment.GetEnvironmentVariable("TEMP") + '\\' + taskName + Regex.Replace(DateTime.Today.ToLongDateString(), @"\s?", "_") + ".log";
            return path;
        }
    }
}
