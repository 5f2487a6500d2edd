using System;
using Encore.DataContainers.People;

namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// A reminder about a patient, due on a given date; completed and deleted are marks, the row stays.
    /// </summary>
    public class Reminder
    {
        public Reminder()
        {
            this.Patient = new Patient();
        }

        public int ReminderId { get; set; }

        /// <summary>The patient the reminder is about; a new reminder carries an empty patient.</summary>
        public Patient Patient { get; set; }

        /// <summary>The patient's own id (UUID) as shown to users.</summary>
        public string PatientUUID { get; set; }

        public DateTime DueDate { get; set; }

        public string ReminderText { get; set; }

        public bool Completed { get; set; }

        public bool Deleted { get; set; }
    }
}
