/*
 * Extracts a value from a process's output with a regular expression, as one kind of
 * ExtractValueAction keyed by ContextKey. The pattern is matched against the string returned by
 * TextOutput.ToString(), and the first match becomes the extracted value.
 */
using System;
using System.Diagnostics.Contracts;

using System.Text.RegularExpressions;

namespace Kingdee.BOS.CmdScheduler
{
    public class ExtractValueRegEx : ExtractValueAction
    {
        private string pattern;

        internal ExtractValueRegEx(string key, string pattern)
        {
            this.ContextKey = key;
            this.Pattern = pattern;
        }

        public string Pattern
        {
            get { return pattern; }
            set { pattern = value; }
        }

        protected override bool Extract(ProcessOuput poutput, ref object extractValue)
        {
            Contract.Requires<NullReferenceException>(poutput != null);
            // A null or empty pattern counts as success and leaves extractValue as the caller
            // passed it.
            if (string.IsNullOrEmpty(Pattern))
                return true;
            Regex regp = new Regex(Pattern);
            string text = poutput.TextOutput.ToString();
            // Only the first match is kept: pattern \d+ against 'code 42 and 7' yields '42', not
            // '7'. With no match, extractValue becomes the empty string and false is returned.
            if (regp.IsMatch(text))
            {
                extractValue = regp.Match(text).Value;
                return true;
            }
            else
            {
                extractValue = "";
                return false;
            }
        }

        public override string ToString()
        {
            Contract.Ensures(Contract.Result<string>() != null);
            // Produces key=regex:pattern, e.g. ver=regex:\d+.
            return string.Format("{0}={1}:{2}", ContextKey, "regex", Pattern);
        }
    }
}
