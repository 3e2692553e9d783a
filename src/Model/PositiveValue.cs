/*
 * Declares PositiveValue as an empty class with no fields or behavior.
 */
namespace Kingdee.Utility.CmdScheduler
{
    public class PositiveValue
    {
    }
}
