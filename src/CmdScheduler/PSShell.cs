/*
 * Declares an empty public class with no members, state or behaviour.
 */
namespace Kingdee.BOS.CmdScheduler
{
    public class PSShell
    {
    }
}
