using System;
using System.Linq;
using System.Text;

namespace Kingdee.BOS.CmdScheduler
{
	/// <summary>
	/// 表示日志条目的一个类
	/// </summary>
	public class LogEntry
	{
		// Summary:
		//     Create a object of LogEntry.
		//
		// Parameters:
		//   reason:
		//     The reason why the message needed to be log.
		//
		//   Message:
		//     The user non-technical readable message.
		public LogEntry(LogEntryReason reason, string Message)
			: this(reason, Message, "", null)
		{
		}

		//
		// Summary:
		//     Create a object of LogEntry.
		//
		// Parameters:
		//   Message:
		//     The detail of exception why the message needed to be log.
		//
		//   ex:
		//     The exception need to log.
		public LogEntry(String message, Exception ex)
			: this(LogEntryReason.Error, message, "", ex)
		{
		}

		//
		// Summary:
		//     Create a object of LogEntry.
		//
		// Parameters:
		//   Message:
		//     The detail of exception why the message needed to be log.
		//
		//   appendMessage:
		//     The message appended to the log entry.
		//
		//   ex:
		//     The exception need to log.
		//
		//   reason:
		//     The reason why the message needed to be log.
		public LogEntry(LogEntryReason reason, string message, string appendMessage, Exception ex)
		{
			// Entries are never marked for reporting unless a caller sets NeedReport.
			NeedReport = false;
			// The time is UTC, and GetFormattedString prints it with the current culture's format,
			// not converted to local time.
			this.DateTime = System.DateTime.UtcNow;
			this.Reason = reason;
			this.Message = message;
			this.AppendMessage = appendMessage;
			this.Exception = ex;
		}

		/// <summary>
		/// 消息生成的日期和时间
		/// </summary>
		// Summary:
		//     Gets the time instance when the instance was created.
		public DateTime DateTime { get; private set; }

		/// <summary>
		/// 记录日志的原因
		/// </summary>
		// Summary:
		//     Gets the LogEntryReason set at construction.
		public LogEntryReason Reason { get; private set; }

		//
		// Summary:
		//     Gets the message text set at construction.
		public String Message { get; private set; }

		/// <summary>
		/// 记录的异常
		/// </summary>
		// Summary:
		//     Gets the exception set at construction.
		public Exception Exception { get; private set; }

		/// <summary>
		/// 记录的附加消息
		/// </summary>
		// Summary:
		//     Gets the appended message set at construction.
		public String AppendMessage { get; private set; }

		/// <summary>
		/// 判断该消息的重要等级是否大于某个等级
		/// </summary>
		/// <param name="reason"></param>
		/// <returns></returns>
		//
		// Summary:
		//     Returns whether if it is severe than current log reason.
		//
		// Parameters:
		//   reason:
		//     The current log reason.
		//
		// Returns:
		//     If yes, return true.
		public bool IsWorseThan(LogEntryReason reason)
		{
			// Follows the numeric order of LogEntryReason and is inclusive, so an entry at exactly
			// the threshold level passes.
			return Reason >= reason;
		}

		/// <summary>
		/// Get text represent this log entry.
		/// </summary>
		/// <param name="withAddtinalInfo"></param>
		/// <returns></returns>
		// Summary:
		//     Get text represent this log entry.
		//
		// Parameters:
		//   withAddtinalInfo:
		//     Is append the log type information for this instance.
		//
		// Returns:
		//     A text which represent this instance,
		public string GetFormattedString(bool withAddtinalInfo = true)
		{
			StringBuilder sb = new StringBuilder();

			// Without the extra info only the message parts are written, as the console writer
			// does.
			if (withAddtinalInfo)
			{
				sb.Append(DateTime.ToString());
				sb.Append(": ");

				switch (Reason)
				{
					case LogEntryReason.Info:
						sb.Append("信息：");
						break;
					case LogEntryReason.Warning:
						sb.Append("警告：");
						break;
					case LogEntryReason.Error:
						sb.Append("异常：");
						break;
					// Reasons other than Info, Warning and Error get no label.
					default:
						break;
				}
			}

			// Parts are joined with ": ", e.g. Message "copy", AppendMessage "a.txt" and exception
			// message "denied" give "copy: a.txt: denied".
			sb.Append(Message);

			if (!string.IsNullOrEmpty(AppendMessage))
			{
				sb.Append(": ");
				sb.Append(AppendMessage);
			}

			if (Exception != null)
			{
				if (!string.IsNullOrEmpty(Exception.Message))
				{
					sb.Append(": ");
					sb.Append(Exception.Message);
				}

				string stacktrace = null;
				if (!string.IsNullOrEmpty(Exception.StackTrace))
					stacktrace = Exception.StackTrace.Replace(Environment.NewLine, "\t");

				if (!string.IsNullOrEmpty(stacktrace))
				{
					sb.Append(" 调用栈: ");
					sb.Append(stacktrace);
				}
			}
			return sb.ToString();
		}

		//
		// Summary:
		//     Gets or sets the flag wich present the log entry need to contact with developer.
		public bool NeedReport { get; set; }
	}
}
