/*
 * Writes log entries to the console in a colour chosen by level, and builds unused numbered log
 * file paths under a log directory.
 */
using System;
using System.Diagnostics.Contracts;
using System.IO;

namespace Kingdee.BOS.CmdScheduler
{
	/// <summary>
	/// 最简单的日志实现，将日志信息输出在控制台上
	/// </summary>
	public class ConsoleWriter : ILogWriter, IDisposable
	{
		LogEntryReason reason = LogEntryReason.None;

		public void WriteLog(LogEntry entry)
		{
			// Only entries whose Reason is at or above LogReason are shown. Errors print red,
			// warnings yellow and others white, and the colour is reset after each line.
			if (entry.IsWorseThan(LogReason))
			{
				switch (entry.Reason)
				{
					case LogEntryReason.Error:
						Console.ForegroundColor = ConsoleColor.Red;
						break;
					case LogEntryReason.Warning:
						Console.ForegroundColor = ConsoleColor.Yellow;
						break;
					default:
						Console.ForegroundColor = ConsoleColor.White;
						break;
				}
				// Passing false omits the timestamp and level prefix; the colour marks the level
				// instead.
				Console.WriteLine(entry.GetFormattedString(false));
				Console.ResetColor();
			}
		}

		public void Flush()
		{
		}

		public void Close()
		{
		}

		public void Dispose()
		{
			//safe to the console
			Console.ForegroundColor = ConsoleColor.White;
		}

		public LogEntryReason LogReason
		{
			get
			{
				return reason;
			}
			set
			{
				reason = value;
			}
		}
	}

	public class LogFileFactory
	{
		public static String LogDirectory { get; set; }

		static LogFileFactory()
		{
			LogDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"app_data\log");
		}

		internal static string Create(string taskflowName)
		{
			if (string.IsNullOrEmpty(taskflowName))
				taskflowName = "NotNamed_Taskflow";

			// Picks the first free numbered name. For taskflow "Deploy" it tries Deploy1.txt, then
			// Deploy2.txt, and so on. The file itself is not created here.
			int count = 1;
			string file = Path.Combine(LogDirectory, string.Format("{0}{1}.txt", taskflowName, count));
			while (File.Exists(file))
			{
				count++;
				file = Path.Combine(LogDirectory, string.Format("{0}{1}.txt", taskflowName, count));
			}
			return file;
		}
	}
}
