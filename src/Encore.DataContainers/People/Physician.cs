using System;
using Encore.DataContainers.BusinessUnits;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// A physician (sleep doctor or primary care physician), registered or kept on a company's list.
    /// </summary>
    public class Physician
    {
        public Physician()
        {
            this.AssociatedPerson = new Person();
            this.GroupPractice = new Office();
        }

        /// <summary>The person; its Id and GUID are the physician's.</summary>
        public Person AssociatedPerson { get; set; }
        /// <summary>The practice (office) the physician works in.</summary>
        public Office GroupPractice { get; set; }
        public string ExternalId { get; set; }
        /// <summary>True for a physician with an account of his own.</summary>
        public bool IsRegistered { get; set; }

        /// <summary>
        /// A physician needs a first and a last name.
        /// </summary>
        public ValidationResults Validate()
        {
            ValidationResults results = new ValidationResults();
            if (this.AssociatedPerson == null || String.IsNullOrWhiteSpace(this.AssociatedPerson.LastName))
            {
                results.AddResult(new ValidationResult("The physician's last name is required.", this, "PhysicianVR_LastNameRequired", null, null));
            }
            if (this.AssociatedPerson == null || String.IsNullOrWhiteSpace(this.AssociatedPerson.FirstName))
            {
                results.AddResult(new ValidationResult("The physician's first name is required.", this, "PhysicianVR_FirstNameRequired", null, null));
            }
            return results;
        }
    }
}
