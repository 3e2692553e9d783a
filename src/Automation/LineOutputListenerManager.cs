using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace Kingdee.BOS.CmdScheduler
{
    // Summary:
    //     Dispatch the process output to outputer which subscribed in the manager.
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Reviewed.")]
    public class LineOutputListenerManager
    {
        List<LineOutputListener> listeners = new List<LineOutputListener>();
        // Summary:
        //     Add a new listener to manager.
        //
        // Parameters:
        //   listener:
        //     The listener to be added.
        public void AddListeners(LineOutputListener listerner)
        {
            Contract.Requires<System.ArgumentNullException>(listerner != null);
            lock (listeners)
            {
                listeners.Add(listerner);
            }
        }

        // Summary:
        //     Clear all listeners.
        public void Clear()
        {
            lock (listeners)
            {
                listeners.Clear();
            }
        }

        /// <summary>
        /// Returns the same list the manager locks on, not a copy, so a caller reading it alongside
        /// AddListeners, Clear or WriteMessage must lock it too.
        /// </summary>
        internal List<LineOutputListener> GetAllListeners()
        {
            return listeners;
        }

        internal void WriteMessage(string message)
        {
            // The lock is held for the whole loop, so the list cannot change mid-enumeration, and
            // listeners run one after another.
            lock (listeners)
            {
                foreach (var item in listeners)
                {
                    item.Write(message);
                }
            }
        }
    }
}
