/*
 * Decides whether a command succeeded, judging from its captured process output.
 */
namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// 命令执行结果的判定
    /// </summary>
    public interface IResultAssertion
    {
        bool Assert(ProcessOuput ouput);
    }
}
