/*
 * Passes a command's result when its text output contains a match for Pattern.
 */
using System;
using System.Diagnostics.Contracts;
using System.Text.RegularExpressions;

namespace Kingdee.BOS.CmdScheduler
{
    public class RegexResultAssertion : IResultAssertion
    {
        internal RegexResultAssertion(string pattern)
        {
            Pattern = pattern;
        }

        string pattern;

        public string Pattern
        {
            get { return pattern; }
            set { pattern = value; }
        }

        public bool Assert(ProcessOuput ouput)
        {
            Contract.Requires<NullReferenceException>(ouput != null, "output != null");
            // Only TextOutput is searched, not PSOutput; the match may fall anywhere in it unless
            // Pattern is anchored with ^ or $.
            return Regex.Match(ouput.TextOutput.ToString(), this.Pattern).Success;
        }
        [Pure]
        public override string ToString()
        {
            Contract.Ensures(Contract.Result<string>() != null);
            return "regex:" + this.Pattern;
        }
    }
}
