using Encore.DataContainers.Communications;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL.Validation.Interface
{
    /// <summary>
    /// Checks a reminder before it is saved or updated.
    /// </summary>
    public interface IReminderValidator
    {
        ValidationResults Validate(Reminder reminder);
    }
}
