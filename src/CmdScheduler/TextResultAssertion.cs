/*
 * Passes a run when its captured text output contains IncludeContent, using String.Contains, which
 * is ordinal and case-sensitive.
 */
using System;
using System.Diagnostics.Contracts;
using System.Linq;

namespace Kingdee.BOS.CmdScheduler
{
    public class TextResultAssertion:IResultAssertion
    {
        internal TextResultAssertion(string content)
        {
            this.IncludeContent = content;
        }

        public string IncludeContent { get; set; }

        public Boolean Assert(ProcessOuput output)
        {
            Contract.Requires<NullReferenceException>(output != null);

            // Empty output with empty or null expected text passes at once.
            if (output.TextOutput.Length == 0 && String.IsNullOrEmpty(this.IncludeContent)) return true;

            var textOutput = output.TextOutput.ToString();
            // Null expected text is treated as empty, and Contains("") is true, so any output
            // passes when IncludeContent is null or empty.
            return textOutput.Contains(this.IncludeContent ?? "");

        }

        #region IResultAssertion 成员

        /// <summary>
        /// Produces text such as text:OK for log lines.
        /// </summary>
        public override String ToString()
        {
            Contract.Ensures(Contract.Result<string>() != null);
            return "text:" + this.IncludeContent;

        }
        #endregion
    }
}
