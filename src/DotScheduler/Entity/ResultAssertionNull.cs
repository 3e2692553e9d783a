/*
 * Supplies a result assertion that accepts every process output and reports a fixed name.
 */
using System;
using System.Diagnostics.Contracts;

namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// 无具体验证行动的验证
    /// </summary>
    class ResultAssertionNull : IResultAssertion
    {
        public bool Assert(ProcessOuput ouput)
        {
            Contract.Requires<NullReferenceException>(ouput != null);
            return true;
        }

        public override string ToString()
        {
            Contract.Ensures(Contract.Result<string>() != null);
            return "ResultAssertionNull";
        }

    }
}
