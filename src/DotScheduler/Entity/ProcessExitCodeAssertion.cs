/*
 * Judges a command's success by checking the process exit code against a set of accepted codes. A
 * null set accepts every code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Management.Automation;

namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// 根据执行结果进程退出码验证执行是否成功
    /// 只验证进程退出码，判断方式：ExpectCodes.Contain(actualCode)
    /// </summary>
    public class ProcessExitCodeAssertion : IResultAssertion
    {

        /// <summary>
        /// expect exit code of process, if it's null, not need assert
        /// </summary>
        private HashSet<int> expectCodes;
        internal ProcessExitCodeAssertion(HashSet<int> codes)
        {
            this.ExpectExitCode = codes;
        }
        public HashSet<int> ExpectExitCode
        {
            get { return expectCodes; }
            set { expectCodes = value; }
        }
        public bool Assert(ProcessOuput ouput)
        {
            Contract.Requires<NullReferenceException>(ouput != null);
            // With codes {0,1}, exit code 1 passes and 2 fails. An empty but non-null set rejects
            // every code.
            return ExpectExitCode != null ? ExpectExitCode.Contains(ouput.ProcessExitCode) : true;
        }


        public override string ToString()
        {
            Contract.Ensures(Contract.Result<string>() != null);
            // A null set prints as 'exitcode:' with nothing after it. {0,3} prints codes joined by
            // commas in the set's enumeration order.
            return "exitcode:" + string.Join(",", ExpectExitCode ?? new HashSet<int>());
        }
    }
}
