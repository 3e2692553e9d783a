using System.Linq.Expressions;

namespace Kingdee.Utility.CmdScheduler
{
    /// <summary>
    /// 扩展表达式，用于让命令执行时的验证能够更加灵活和强大
    /// </summary>
    public class ResultAssertionExpression : Expression
    {
    }
}
