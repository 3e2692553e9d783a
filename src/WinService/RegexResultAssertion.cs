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
            var b = Regex.Match(ouput.TextOutput.ToString(), this.Pattern).Success;
            return b;
        }
        [Pure]
        public override string ToString()
        {
            Contract.Ensures(Contract.Result<string>() != null);
            var re = "regex:" + this.Pattern;
            return re;
        }
    }
}
