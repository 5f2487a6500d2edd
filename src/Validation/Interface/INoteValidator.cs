using Encore.DataContainers;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL.Validation.Interface
{
    /// <summary>
    /// Validates a patient note before it is added.
    /// </summary>
    public interface INoteValidator
    {
        ValidationResults Validate(Note note);
    }
}
