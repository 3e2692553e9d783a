using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;

namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// Aggregate of <see cref="ILogWriter"/>
    /// 
    /// provide opperation on mulit log writer
    /// 
    /// Use '<see cref="Add(ILogWriter)"/>' to register some log writer when work begin,
    /// The calling '<see cref="WriteLog"/>' will automaticly write all writer registered to it.
    /// </summary>
    public class AggregateLogWriter : IDisposable
    {
        /// <summary>
        /// Writers are called in registration order.
        /// </summary>
        List<ILogWriter> writers = new List<ILogWriter>();

        public AggregateLogWriter()
        {
        }

        public ReadOnlyCollection<ILogWriter> Writers
        {
            get
            {
                // A read-only wrapper over the live list, so later Add or Remove calls show
                // through it.
                return new ReadOnlyCollection<ILogWriter>(writers);
            }
        }


        public void Add(ILogWriter writer)
        {
            Contract.Requires<ArgumentNullException>(writer != null);
            writers.Add(writer);
        }

        public void Remove(ILogWriter writer)
        {
            Contract.Requires<ArgumentNullException>(writer != null);
            // Removes only the first matching writer. Removing one that was never added does
            // nothing.
            writers.Remove(writer);
        }

        public void Clear()
        {
            writers.Clear();
        }

        public void WriteLog(LogEntry entry)
        {
            Contract.Requires<ArgumentNullException>(entry != null);
            // If one writer throws, the writers after it miss this entry. Adding or removing
            // during a write throws InvalidOperationException.
            foreach (ILogWriter writer in writers)
                writer.WriteLog(entry);
        }

        public void Flush()
        {
            foreach (ILogWriter writer in writers)
                writer.Flush();
        }

        private void Close()
        {
            foreach (ILogWriter writer in writers)
                writer.Close();
        }

        public void Dispose()
        {
            // Closes every writer, then drops the list. The aggregate must not be used after
            // Dispose.
            Close();
            this.writers = null;
        }
    }
}
