namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// One template of a reminder group: the reminder text and how many days after the setup date
    /// or the current date it falls due.
    /// </summary>
    public class ReminderTemplate
    {
        public int ReminderTemplateID { get; set; }

        public string Text { get; set; }

        /// <summary>Days from the date the interval type names.</summary>
        public int Interval { get; set; }

        public ReminderIntervalType IntervalType { get; set; }
    }
}
