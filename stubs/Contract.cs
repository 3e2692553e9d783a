// Stand-in for the Code Contracts rewriter (ccrewrite), a Windows tool that no registry serves:
// without it System.Diagnostics.Contracts.Contract.Requires<TException> ends the process.
// It does what the rewriter made of these calls: Requires<TException> throws TException when
// the condition is false; Requires and Ensures stay conditional on CONTRACTS_FULL.
using System;
using System.Diagnostics;

namespace Kingdee.BOS.CmdScheduler
{
    public static class Contract
    {
        public static void Requires<TException>(bool condition, string message = null) where TException : Exception
        {
            if (!condition)
                throw (TException)Activator.CreateInstance(typeof(TException), message ?? "Precondition failed");
        }

        [Conditional("CONTRACTS_FULL")]
        public static void Requires(bool condition, string message = null)
        {
        }

        [Conditional("CONTRACTS_FULL")]
        public static void Ensures(bool condition)
        {
        }

        public static T Result<T>()
        {
            return default(T);
        }
    }
}
