using Encore.DataContainers.Communications;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL.Validation.Interface
{
    /// <summary>
    /// Validates a patient contact before it is added.
    /// </summary>
    public interface IContactValidator
    {
        ValidationResults Validate(ContactData contact);
    }
}
