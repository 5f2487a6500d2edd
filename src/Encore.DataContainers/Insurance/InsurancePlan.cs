using System;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.DataContainers.Insurance
{
    /// <summary>
    /// An insurance provider of a company's list.
    /// </summary>
    public class InsurancePlan
    {
        public int Id { get; set; }
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public string ExternalId { get; set; }

        /// <summary>
        /// An insurance provider needs a name.
        /// </summary>
        public ValidationResults Validate()
        {
            ValidationResults results = new ValidationResults();
            if (String.IsNullOrWhiteSpace(this.Name))
            {
                results.AddResult(new ValidationResult("The insurance provider's name is required.", this, "InsurancePlanVR_NameRequired", null, null));
            }
            return results;
        }
    }
}
