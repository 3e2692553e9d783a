/*
 * Appends log entries, with timestamp and level, to a text file. The constructor prepares the
 * file: it deletes it when append is false, or creates its folder when the file is missing. It
 * then opens one StreamWriter that is kept for the writer's life. Dispose closes that writer and
 * clears the reference, after which WriteLog writes nothing.
 */
using System;
using System.IO;
using System.Text;

namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// 最简单的日志实现，将日志信息输出到文件
    /// </summary>
    public class FileLogWriter : ILogWriter, IDisposable
    {
        private string logfile;

        /// <summary>
        /// 实现<see cref="ILogWriter"/>接口的构造函数
        /// </summary>
        /// <param name="path">日志文件存在的路径</param>
        /// <param name="append">是否为追加</param>
        public FileLogWriter(string  path, bool append = true) : this(path, Encoding.UTF8, append)
        {
        }

        StreamWriter writer = null;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="path">日志文件存在的路径</param>
        /// <param name="encoding"> 写入所使用的编码方式</param>
        /// <param name="append">是否为追加</param>
        public FileLogWriter(string path, Encoding encoding, bool append = true)
        {
            logfile = path;
            if (File.Exists(path))
            {
                // An existing file is removed only when not appending; with append true, new lines
                // go after the old ones.
                if (!append)
                    FileUtility.DeleteFileSafe(path, true);
            }
            else
            {
                // 如果没有指定的日志文件，该文件所在的目录也创建出来
                var direc = Path.GetDirectoryName(path);
                // A bare file name has no directory part, so no folder is created and the file
                // goes in the current directory.
                if (!string.IsNullOrEmpty(direc))
                {
                    Directory.CreateDirectory(direc);
                }
            }
            writer = new StreamWriter(path,append, encoding);
            // AutoFlush pushes each WriteLine to the file at once, so entries reach disk even if
            // Close is never called.
            writer.AutoFlush = true;
        }

        LogEntryReason reason = LogEntryReason.None;
        /// <summary>
        /// 记录日志等级
        /// </summary>
        public LogEntryReason LogReason
        {
            get
            {
                return reason;
            }
            set
            {
                reason = value;
            }
        }
        public string LogFilePath
        {
            get
            {
                return logfile;
            }
        }
        /// <summary>
        ///  实现<see cref="ILogWriter"/>接口的方法
        /// </summary>
        /// <param name="entry">要输出到日志的条目</param>
        public virtual void WriteLog(LogEntry entry)
        {
            // Null entries and entries below LogReason are dropped.
            if (entry == null || !entry.IsWorseThan(this.LogReason))
                return;

            if (writer == null)
                return;

            writer.WriteLine(entry.GetFormattedString(true));
        }

        public void Flush()
        {
            if (writer != null)
                writer.Flush();
        }

        public void Close()
        {
            Flush();
            if (writer != null)
            {
                writer.Close();
            }
        }

        public void Dispose()
        {
            this.Close();
            // Clearing the reference makes later WriteLog and Flush calls return without writing.
            this.writer = null;
        }
    }


}
