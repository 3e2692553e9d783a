/*
 * Pulls the text between StartString and EndString out of a process's output. It checks the plain
 * text output first and the concatenated PowerShell objects second. Either marker may be empty: a
 * missing start means from the beginning, a missing end means to the end, and with neither the
 * whole output is returned.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics.Contracts;

namespace Kingdee.BOS.CmdScheduler
{
    public class ExtractValueText : ExtractValueAction
    {
        internal ExtractValueText(string key, string start, string end)
        {
            this.ContextKey = key;
            this.StartString = start;
            this.EndString = end;
        }

        private string startString;

        public string StartString
        {
            get { return startString; }
            set { startString = value; }
        }

        private string endString;

        public string EndString
        {
            get { return endString; }
            set { endString = value; }
        }

        protected override bool Extract(ProcessOuput poutput, ref object extractValue)
        {
            Contract.Requires<NullReferenceException>(poutput != null, "output != null");
            var outputstring = poutput.TextOutput.ToString();
            // Text output wins; the PowerShell output is only tried when no match is found there.
            if (ExtractText(outputstring, ref extractValue)) return true;
            outputstring = GetPSOuputText(poutput.PSOutput);
            if (ExtractText(outputstring, ref extractValue)) return true;
            extractValue = null;
            return false;
        }
        private string GetPSOuputText(System.Collections.ObjectModel.Collection<System.Management.Automation.PSObject> collection)
        {
            var sb = new StringBuilder();
            foreach (var po in collection)
            {
                sb.Append(po.ToString());
            }
            return sb.ToString();
        }
        private bool ExtractText(string outputstring, ref object extractValue)
        {
            var extractText = "";
            // -2 marks a marker that is not configured, kept apart from -1, which IndexOf returns
            // when a configured marker is not found.
            int sPos = -2, endPos = -2;
            if (!string.IsNullOrEmpty(StartString))
                sPos = outputstring.IndexOf(StartString);
            if (!string.IsNullOrEmpty(EndString))
                endPos = outputstring.IndexOf(EndString, sPos >= 0 ? sPos + StartString.Length : 0);
            if (sPos == -2 && endPos == -2)   //直接返回内容
            {
                extractValue = outputstring;
                return true;
            }
            else
            {
                // A configured marker that is absent fails the extraction.
                if (sPos == -1 || endPos == -1) return false;
                var startLength = string.IsNullOrEmpty(StartString) ? 0 : StartString.Length;
                if (sPos == -2) sPos = 0;
                else if (endPos == -2) endPos = outputstring.Length;

                if (endPos >= sPos + startLength)
                {
                    // For the example above this is Substring(4 + 2, 7 - 4 - 2), which gives "2";
                    // line breaks and then other whitespace are trimmed from both ends.
                    extractText = outputstring.Substring(sPos + startLength, endPos - sPos - startLength);
                    extractText = extractText.Trim(new char[] { '\n', '\r' }).Trim();
                    extractValue = extractText;
                    return true;
                }
                else return false;
            }
        }
        [Pure]
        public override string ToString()
        {
            Contract.Ensures(Contract.Result<string>() != null);
            return string.Format("{0}=text: startwith:{1}；endwith:{2}", this.ContextKey, this.StartString, this.EndString);
        }
    }
}
