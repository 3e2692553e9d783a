using System.Collections.ObjectModel;
using System.Management.Automation;
namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// Holds what one command run produced: exit code, PowerShell objects and text lines.
    /// </summary>
    public class ProcessOuput
    {
        /// <summary>
        /// Both collections start empty, not null, so readers can count or iterate without a null
        /// check unless a setter replaces them.
        /// </summary>
        public ProcessOuput()
        {
            PSOutput = new Collection<PSObject>();
            TextOutput = new Collection<string>();
        }
        /// <summary>
        /// exit code of process
        /// </summary>
        /// <remarks>
        /// please don't mistake exit code for interger value returned by funcion or 
        /// application. exit code mean only that application have finished executing.
        /// the exit code is the 32bits unsigned integer which application set when exit. 
        /// </remarks>
        public int ProcessExitCode { get; set; }
        /// <summary>
        /// Output results of <see cref="PowerShell"/>
        /// </summary>
        public Collection<PSObject> PSOutput { get; set; }
        /// <summary>
        /// Readable text output of  process.
        /// </summary>
        public Collection<string> TextOutput { get; set; }
    }
}
