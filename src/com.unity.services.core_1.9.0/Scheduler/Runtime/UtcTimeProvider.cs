using System;

namespace Unity.Services.Core.Scheduler.Internal
{
    /// <summary> Provides access to UTC time used as base time </summary>
    internal class UtcTimeProvider : ITimeProvider
    {
        /// <summary>
        /// UTC keeps due times unaffected by local time-zone or daylight-saving changes.
        /// </summary>
        public DateTime Now => DateTime.UtcNow;
    }
}
