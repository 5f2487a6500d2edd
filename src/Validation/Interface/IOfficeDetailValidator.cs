namespace Encore.BL.Validation.Interface
{
    public interface IOfficeDetailValidator
    {
    }
}
