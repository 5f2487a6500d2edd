using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// The site-wide system message and the period (start and end) in which it is shown.
    /// </summary>
    public class SystemMessageData
    {
        public string Message { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
