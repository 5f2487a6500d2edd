using Encore.DataContainers.BusinessUnits;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL.Validation.Interface
{
    /// <summary>
    /// Checks the details of an office before it is saved.
    /// </summary>
    public interface IOfficeDetailValidator
    {
        ValidationResults Validate(OfficeDetail officeDetail);
    }
}
