using Encore.DataContainers.Entity;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL.Validation.Interface
{
    /// <summary>
    /// Checks a set of entity settings before it is saved.
    /// </summary>
    public interface IEntitySettingsValidator
    {
        ValidationResults Validate(EntitySettings entitySettings);
    }
}
