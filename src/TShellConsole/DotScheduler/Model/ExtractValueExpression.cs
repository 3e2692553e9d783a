using System.Linq.Expressions;


namespace Kingdee.Utility.CmdScheduler
{
    /// <summary>
    /// 扩展表达式，用于抽取结果时能有更方便，更灵活的表达
    /// </summary>
    public class ExtractValueExpression : Expression
    {
    }
}
