/*
 * Runs both checks and gathers every failure into one ValidationResults, so the caller sees all
 * missing fields together. A null contact returns early with only the missing-contact result.
 */
using Encore.BL.Validation.Interface;
using Encore.DataContainers.Communications;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL.Validation
{
    /// <summary>
    /// Checks what adding a contact cannot do without: the patient it belongs to and its contact type.
    /// </summary>
    public class ContactValidator : IContactValidator
    {
        public ValidationResults Validate(ContactData contact)
        {
            ValidationResults results = new ValidationResults();
            if (contact == null)
            {
                results.AddResult(new ValidationResult("The contact is missing.", null, "ContactDataVR_ContactRequired", null, null));
                return results;
            }
            // An ID of 0 or below counts as unset. Both results here take the whole contact as
            // their target, not the failing value.
            if (contact.PatientID <= 0)
            {
                results.AddResult(new ValidationResult("The contact's patient is required.", contact, "ContactDataVR_PatientRequired", null, null));
            }
            if (contact.ContactTypeID <= 0)
            {
                results.AddResult(new ValidationResult("The contact type is required.", contact, "ContactDataVR_ContactTypeRequired", null, null));
            }
            return results;
        }
    }
}
