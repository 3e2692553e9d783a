/*
 * Runs a subclass's Extract over a process output and stores the result in the command context
 * under ContextKey.
 */
using System;
using System.Diagnostics.Contracts;

namespace Kingdee.BOS.CmdScheduler
{
    public abstract class ExtractValueAction
    {
        private string contextKey;

        public string ContextKey
        {
            get { return contextKey; }
            set { contextKey = value; }
        }
        public bool Execute(CmdContext ctx, ProcessOuput ouput)
        {
            if (ctx == null) throw new ArgumentNullException("ctx");
            object v = null;
            var re = Extract(ouput, ref v);
            // The value is stored even when Extract returns false, so a failed extraction leaves
            // v, normally null, under the key.
            ctx[this.ContextKey] = v;
            return re;
        }
        protected abstract bool Extract(ProcessOuput output, ref object extractValue);
    }
}
