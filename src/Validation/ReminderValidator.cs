using System;
using Encore.BL.Validation.Interface;
using Encore.DataContainers.Communications;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL.Validation
{
    /// <summary>
    /// A reminder is valid when it has text and names its patient, and its due date is not before
    /// today. A due date before today is reported with the key ReminderDataVR_ReminderDueDateInvalid,
    /// which UpdateReminder lets through as information.
    /// </summary>
    public class ReminderValidator : IReminderValidator
    {
        public ValidationResults Validate(Reminder reminder)
        {
            ValidationResults results = new ValidationResults();
            if (reminder == null)
            {
                results.AddResult(new ValidationResult("The reminder is missing.", null, "ReminderDataVR_ReminderRequired", null, null));
                return results;
            }
            if (String.IsNullOrWhiteSpace(reminder.ReminderText))
            {
                results.AddResult(new ValidationResult("The reminder text is required.", reminder.ReminderText, "ReminderDataVR_ReminderTextRequired", null, null));
            }
            if (reminder.Patient == null || reminder.Patient.PatientID <= 0)
            {
                results.AddResult(new ValidationResult("The reminder's patient is required.", reminder.Patient, "ReminderDataVR_PatientRequired", null, null));
            }
            if (reminder.DueDate.Date < DateTime.Today)
            {
                results.AddResult(new ValidationResult("The due date is before today.", reminder.DueDate, "ReminderDataVR_ReminderDueDateInvalid", null, null));
            }
            return results;
        }
    }
}
