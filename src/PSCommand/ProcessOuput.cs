using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Text;

namespace Kingdee.BOS.CmdScheduler
{
	/// <summary>
	/// A class to hold the result information of process.
	/// </summary>
	public class ProcessOuput
	{
		public void AddLine(string line)
		{
			TextOutput.Append(line);
			// Every line ends with CRLF, so TextOutput always ends with a line break after the
			// last line.
			TextOutput.Append("\r\n");
		}

		/// <summary>
		/// Windows process may be return a exit code while call  System.Diagnostics.Process.Start(). Other code may be treatment
		/// the code as result of process's execution.
		/// </summary>
		public int ProcessExitCode { get; set; }

		public Collection<PSObject> PSOutput = new Collection<PSObject>();
		public StringBuilder TextOutput = new StringBuilder();
	}
}
