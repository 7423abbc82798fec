/*
 * Serializable check-in state: the last check-in timestamp plus consecutive and total counts.
 */
using System;

namespace EvroVan.Model
{
    [Serializable]
    public class CheckIn
    {
        public long lastCheckInTimestamp { get; set; }
        public int continueCheckInCount { get; set; }
        public int totalCheckInCount { get; set; }
    }
}
