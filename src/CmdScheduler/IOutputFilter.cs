/*
 * Per-line check that listeners apply before being sent command output.
 */
using System;

namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// 过滤命令的输出行，返回true的行不通知给监听者
    /// </summary>
    public interface IOutputFilter
    {
        Boolean BeFiltrated(String ouput);
    }
}
