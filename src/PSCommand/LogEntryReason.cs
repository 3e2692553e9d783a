/*
 * Log reasons ordered by importance, from None lowest to Error highest.
 */
namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// 记录日志的原因，按重要等级从低到高
    /// </summary>
    public enum LogEntryReason
    {
        None,
        Info,
        Warning,
        Error
    }
}
