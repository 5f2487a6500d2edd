namespace Encore.BL.Validation.Interface
{
    public interface IPhoneInComplianceValidator
    {
    }
}
