/*
 * Wraps an expression-based result check. Assert passes the output to an inner assertion, and
 * ToString shows the expression text after '#expression:'.
 */
using System;
using System.Diagnostics.Contracts;

namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// 表达式结果验证
    /// </summary>
    public class ResultAssertionExpression : IResultAssertion
    {
        #region member private
        string expression;
        IResultAssertion innerAssert;

        #endregion
        #region public members interface

        public bool Assert(ProcessOuput ouput)
        {
            Contract.Requires<NullReferenceException>(ouput != null);
            // The verdict comes entirely from innerAssert.
            return innerAssert.Assert(ouput);
        }

        public override string ToString()
        {
            Contract.Ensures(Contract.Result<string>() != null);
            return "#expression:" + expression;
        }

        #endregion
    }
}
