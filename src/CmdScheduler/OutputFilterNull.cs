/*
 * Output filter that filters nothing: BeFiltrated returns false for every line, and one shared
 * instance is exposed through Default.
 */
using System;

namespace Kingdee.BOS.CmdScheduler
{
    class OutputFilterNull : IOutputFilter
    {
        static OutputFilterNull filter = new OutputFilterNull();
        public static OutputFilterNull Default { get { return filter; } }

        public Boolean BeFiltrated(String ouput)
        {
            return false;
        }
    }
}
