// Stand-in for the outside library Microsoft.Practices.EnterpriseLibrary.Validation (Enterprise
// Library's validation block), which no package registry serves: the validator type only as far
// as ValidationResult names it.
namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    /// <summary>
    /// A validator that reports ValidationResults.
    /// </summary>
    public abstract class Validator
    {
    }
}
