/*
 * Progress event data that adds a message to the percentage and the user state.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.Contracts;

namespace Kingdee.BOS.CmdScheduler
{
    public class ProgessEventArgs : ProgressChangedEventArgs
    {
        public static int GetProgress(int totalItems, int currentNo)
        {
            Contract.Requires<ArgumentOutOfRangeException>(totalItems > 0, "totalItems>0");
            Contract.Requires<ArgumentOutOfRangeException>(currentNo >= 0, "currentNo >=0");
            Contract.Requires<ArgumentOutOfRangeException>(totalItems >= currentNo, "totalItems >= currentNo");
            // Checks again in plain code, so bad input throws ArgumentException even where
            // contracts are not enforced, and a totalItems of 0 never reaches the division.
            if (totalItems <= 0
                || currentNo < 0
                 || currentNo > totalItems)
                throw new ArgumentException();
            // Rounds to the nearest percent with ties to even: 2 of 3 gives 66.67, so 67, and 1 of
            // 8 gives 12.5, so 12.
            var pg = Convert.ToInt32((float)currentNo / totalItems * 100.00f);
            if (pg > 100) pg = 100;
            if (pg < 0) pg = 0;
            return pg;
        }
        public ProgessEventArgs(int progress, string msg,object state)
            : base(progress,state)
        {
            Contract.Requires<ArgumentOutOfRangeException>(progress >= 0 && progress <= 100, "progress >= 0 && progress<=100");
            Message = msg;
        }
        private string message;
        public string Message
        {
            get { return message; }
            private set { message = value; }
        }

    }
}
