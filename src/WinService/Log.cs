/*
 * Fans log entries out to a set of writers held in an AggregateLogWriter. Every Write overload
 * builds a LogEntry and passes it to Write(LogEntry), which queues it and, while writers exist,
 * flushes the queue at once, so entries reach the writers in call order. Each operation holds
 * disposeLock as a reader, and Dispose takes it as a writer, so disposal waits for writes in
 * progress. The static logWriterLock serializes writer access across all Log instances. After
 * disposal, Write(LogEntry) drops entries quietly, while AddLogWriter and StartLogging throw
 * ObjectDisposedException.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading;
using System.Diagnostics.Contracts;

namespace Kingdee.BOS.CmdScheduler
{
    public class Log : IDisposable
    {
        protected bool disposed = false;
        protected ReaderWriterLock disposeLock;
        private Encoding logEncoding;
         /// <summary>
         /// Static, so all Log instances share this lock even though each one has its own writers
         /// and queue.
         /// </summary>
         static object logWriterLock=new object();
        /// <summary>
        /// Infinite, so each lock acquisition waits as long as needed instead of timing out.
        /// </summary>
        private int lockTimeout = Timeout.Infinite;
        private AggregateLogWriter logWriters = new AggregateLogWriter();
        private Collection<LogEntry> logEntryQueue;

        /// <summary>
        /// Leaves logEncoding null and adds no writer.
        /// </summary>
        public Log()
        {
            this.logEntryQueue = new Collection<LogEntry>();
            this.disposeLock = new ReaderWriterLock();
        }



        public Log(ILogWriter writer) : this()
        {
            Contract.Requires(writer != null, "writer != null");
            logWriters.Add(writer);
        }
        /// <summary>
        /// Chains to the encoding constructor with Encoding.Unicode, then adds a FileLogWriter for
        /// logFile; a null or empty path throws ArgumentNullException.
        /// </summary>
        public Log(string logFile) : this(Encoding.Unicode)
        {
            this.InitializeFileLog(logFile, this.logEncoding);
        }
        /// <summary>
        /// Adds no writer, so entries written before AddLogWriter are cleared from the queue
        /// without ever reaching a writer added later.
        /// </summary>
        public Log(Encoding logEncoding)
        {
            this.logEntryQueue = new Collection<LogEntry>();
            this.disposeLock = new ReaderWriterLock();
            this.logEncoding = logEncoding;
        }

        public void AddLogWriter(ILogWriter writer)
        {
            this.disposeLock.AcquireReaderLock(this.lockTimeout);
            try
            {
                if (this.disposed)
                {
                    throw new ObjectDisposedException(this.GetType().FullName);
                }
                lock (logWriterLock)
                {
                    this.logWriters.Add(writer);
                }
            }
            finally
            {
                this.disposeLock.ReleaseReaderLock();
            }
        }


        private void InitializeFileLog(string logFile, Encoding encoding)
        {
            if (string.IsNullOrEmpty(logFile))
            {
                throw new ArgumentNullException("logFile");
            }
            this.logWriters.Add(new FileLogWriter(logFile, encoding, true));
        }
        /// <summary>
        /// Called while QueueLogEntry or StartLogging already holds both locks; Monitor and
        /// ReaderWriterLock reader locks are re-entrant on the same thread, so the nested
        /// acquisitions succeed. It writes the queued entries in order, clears the queue, then
        /// flushes the writers.
        /// </summary>
        private void FlushLogQueue()
        {
            this.disposeLock.AcquireReaderLock(this.lockTimeout);
            try
            {
                if (this.disposed)
                {
                    throw new ObjectDisposedException(this.GetType().FullName);
                }
                lock (logWriterLock)
                {

                    if (this.logWriters != null)
                    {
                        for (int i = 0; i < this.logEntryQueue.Count; i++)
                        {
                            this.logWriters.WriteLog(logEntryQueue[i]);
                        }
                            this.logEntryQueue.Clear();
                            this.logWriters.Flush();
                    }
                }
            }
            finally
            {
                this.disposeLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// A null entry throws ArgumentNullException before any lock is taken.
        /// </summary>
        private void QueueLogEntry(LogEntry logEntry)
        {
            if (logEntry == null)
            {
                throw new ArgumentNullException("logEntry");
            }
            this.disposeLock.AcquireReaderLock(this.lockTimeout);
            try
            {
                if (this.disposed)
                {
                    throw new ObjectDisposedException(this.GetType().FullName);
                }
                lock (logWriterLock)
                {
                    if (this.logWriters != null)
                    {
                        this.logEntryQueue.Add(logEntry);
                        // Flushing here means every call writes and flushes the writers
                        // synchronously on the caller's thread.
                        this.FlushLogQueue();
                    }
                    else this.logEntryQueue.Add(logEntry);
                }
            }
            finally
            {
                this.disposeLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Flushes pending entries only when clearLog is true or there are no writers; otherwise it
        /// does nothing.
        /// </summary>
        public void StartLogging(bool clearLog)
        {
            this.disposeLock.AcquireReaderLock(this.lockTimeout);
            try
            {
                if (this.disposed)
                {
                    throw new ObjectDisposedException(this.GetType().FullName);
                }
                lock (logWriterLock)
                {
                    if ((this.logWriters == null) || clearLog)
                    {
                        this.FlushLogQueue();
                    }
                }
            }
            finally
            {
                this.disposeLock.ReleaseReaderLock();
            }
        }
        /// <summary>
        /// Called from Dispose while that thread holds the writer lock; a thread holding the writer
        /// lock may also take the reader lock, so this does not block.
        /// </summary>
        private void StopLogging()
        {
            this.disposeLock.AcquireReaderLock(this.lockTimeout);
            try
            {
                if (this.disposed)
                {
                    throw new ObjectDisposedException(this.GetType().FullName);
                }
                lock (logWriterLock)
                {
                    if (this.logWriters != null)
                    {
                        this.logWriters.Flush();
                    }
                }
            }
            finally
            {
                this.disposeLock.ReleaseReaderLock();
            }
        }
        public void Write(LogEntryReason reason, string logMessage)
        {
            // A null message fails the contract; the appended message becomes empty and no
            // exception is attached.
            Contract.Requires<ArgumentNullException>(logMessage != null, "logMessage != null");
            this.Write(reason, logMessage, string.Empty, null);
        }
        public void Write(LogEntry entry)
        {
            if (entry != null)
            {
                this.disposeLock.AcquireReaderLock(this.lockTimeout);
                try
                {
                    if (this.disposed)
                    {
                        // Checked under the reader lock, so a write racing with Dispose is dropped
                        // rather than thrown, and Dispose cannot begin until a started write
                        // finishes.
                        return;
                    }
                    this.QueueLogEntry(entry);
                }
                finally
                {
                    this.disposeLock.ReleaseReaderLock();
                }
            }
        }

        public void Write(LogEntryReason reason, string logMessage, Exception exception)
        {
            this.Write(reason, logMessage, string.Empty, exception);
        }

        public void Write(LogEntryReason reason, string logMessage, string appendMessage)
        {
            this.Write(reason, logMessage, appendMessage, null);
        }

        public void Write(LogEntryReason reason, string logMessage, string appendMessage, Exception exception)
        {
            LogEntry entry = new LogEntry(reason, logMessage, appendMessage, exception);
            this.Write(entry);
        }

        public void WriteEx(Exception ex)
        {
            this.Write(LogEntryReason.Error, "Exception", ex);
        }
        public void WriteInfo(string message)
        {
            this.Write(LogEntryReason.Info, message);
        }
        public void WriteReportInfo(string format, params string[] args)
        {
            WriteReport(LogEntryReason.Info, format, args);
        }
        public void WriteReportError(string format, params string[] args)
        {
            WriteReport(LogEntryReason.Error, format, args);
        }
        public void WriteReportWarning(string format, params string[] args)
        {
            WriteReport(LogEntryReason.Warning, format, args);
        }
        /// <summary>
        /// Builds the message with string.Format, so placeholders in format must match args or a
        /// FormatException is thrown.
        /// </summary>
        public void WriteReport(LogEntryReason reason, string format, params string[] args)
        {
            var message = string.Format(format, args);
            this.WriteReport(reason, message);
        }
        public void WriteReport(LogEntryReason reason, string message)
        {
            var entry = new LogEntry(reason, message);
            // The only difference from a plain write is that the entry's NeedReport flag is set.
            entry.NeedReport = true;
            this.Write(entry);
        }
        public void WriteInfo(string format, params string[] args)
        {
            var message = string.Format(format, args);
            this.WriteInfo(message);
        }
        public void WriteWarning(string warning)
        {
            this.Write(LogEntryReason.Warning, warning);
        }
        public void WriteError(string error)
        {
            this.Write(LogEntryReason.Error, error);
        }
        public void WriteError(string format, params string[] args)
        {
            var error = string.Format(format, args);
            this.Write(LogEntryReason.Error, error);
        }
        public Encoding LogEncoding
        {
            get
            {
                return logEncoding;
            }
        }


        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Skipped when the calling thread already holds the writer lock, so a re-entrant call
            // does not try to acquire it again.
            if (disposing && !this.disposeLock.IsWriterLockHeld)
            {
                this.disposeLock.AcquireWriterLock(this.lockTimeout);
                try
                {
                    if (!this.disposed)
                    {
                        // Flushes the writers before dropping them; logWriters then becomes null,
                        // so later null checks find no writers.
                        this.StopLogging();
                        this.logWriters = null;
                        if (this.logEntryQueue != null)
                        {
                            this.logEntryQueue.Clear();
                        }
                    }
                }
                finally
                {
                    // Set in finally so the object counts as disposed even if StopLogging throws,
                    // and later Dispose calls do nothing.
                    this.disposed = true;
                    this.disposeLock.ReleaseWriterLock();
                }
            }
        }
    }
}
