/*
 * Turns a result-assertion expression into an assertion object chosen by its prefix. "regex:" and
 * "text:" hand the rest of the string to the matching assertion, and "exitcode:" builds a set of
 * accepted exit codes. Anything else, including null or empty input, yields ResultAssertionNull.
 */
using System.Collections.Generic;

namespace Kingdee.BOS.CmdScheduler
{
    using System;
    public class ResultAssertionFactory
    {
        internal static IResultAssertion Create(string exp)
        {
            if (!string.IsNullOrEmpty(exp))
            {
                string REGEXHEAD = @"regex:";
                string TEXTHEAD = "text:";
                string EXITCODEHEAD = "exitcode:";
                // Prefixes are checked in this order, case-sensitively, and only at the start of
                // the string.
                if (exp.StartsWith(REGEXHEAD))
                {
                    return new RegexResultAssertion(exp.Substring(REGEXHEAD.Length));
                }

                if (exp.StartsWith(TEXTHEAD))
                {
                    return new TextResultAssertion(exp.Substring(TEXTHEAD.Length));
                }
                if (exp.StartsWith(EXITCODEHEAD))
                {
                    var codes = exp.Substring(EXITCODEHEAD.Length);
                    if (string.IsNullOrEmpty(codes))
                        throw new ApplicationException("使用exitecode结果判定时，进程退出Id未设定");
                    // For "exitcode:0,,3,x" the entries are "0", "3" and "x". Empty entries are
                    // dropped and "x" fails TryParse and is skipped, so the set is {0, 3}. A list
                    // with no valid number yields an empty set.
                    var codelist = codes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    var codeset = new HashSet<int>();
                    foreach (var item in codelist)
                    {
                        var code = 0;
                        if (int.TryParse(item, out code))
                        {
                            codeset.Add(code);
                        }
                    }
                    return new ProcessExitCodeAssertion(codeset);
                }
            }
            return new ResultAssertionNull();
        }
    }
}
