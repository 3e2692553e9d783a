/*
 * Passes output lines to a subclass's WriteInternal unless the filter rejects them; with no filter
 * set, the getter falls back to OutputFilterNull.Default, so Filter is never null.
 */
namespace Kingdee.BOS.CmdScheduler
{
    public abstract class LineOutputListener
    {
        IOutputFilter filter;
        public virtual IOutputFilter Filter
        {
            get
            {
                if (filter == null) return OutputFilterNull.Default;
                return filter;
            }
            set
            {
                filter = value;
            }
        }
        public void Write(string line)
        {
            if (Filter == null || !Filter.BeFiltrated(line))
                WriteInternal(line);
        }
        protected abstract void WriteInternal(string line);

    }
}
