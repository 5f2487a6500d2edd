using Encore.DataContainers;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL.Validation.Interface
{
    /// <summary>
    /// Checks phoned-in compliance figures before their details are stored.
    /// </summary>
    public interface IPhoneInComplianceValidator
    {
        ValidationResults Validate(PhoneInComplianceInteractionData phoneInData);
    }
}
