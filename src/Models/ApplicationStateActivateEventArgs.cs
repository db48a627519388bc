using System;

namespace RingToneMaker.Models
{
    /// <summary>
    /// Tells whether the app instance was kept in memory while it was deactivated.
    /// </summary>
    public class ApplicationStateActivateEventArgs : EventArgs
    {
        public ApplicationStateActivateEventArgs(bool isInstancePreserved)
        {
            IsInstancePreserved = isInstancePreserved;
        }

        public bool IsInstancePreserved { get; private set; }
    }
}
