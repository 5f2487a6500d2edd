// Stand-in for the outside library Microsoft.Practices.EnterpriseLibrary.Validation, which no package registry serves.
namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    public class ValidationResults
    {
    }
}
