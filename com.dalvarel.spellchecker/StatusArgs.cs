using System;

namespace com.dalvarel.spellchecker
{
    public class StatusArgs : EventArgs
    {
        /// <summary>
        /// The current trial status.
        /// </summary>
        public TA_TrialStatus Status
        {
            get;
            set;
        }
    }
}
