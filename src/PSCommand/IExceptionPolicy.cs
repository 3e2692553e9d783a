/*
 * Exposes, as a read-only collection, exceptions left unhandled during command execution.
 */
using System;
using System.Collections.ObjectModel;

namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// 命令执行中未处理的异常
    /// </summary>
    public interface IExceptionPolicy
    {
        ReadOnlyCollection<Exception> UnhandledExceptions { get; }
    }
}
