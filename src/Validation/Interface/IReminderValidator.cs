namespace Encore.BL.Validation.Interface
{
    public interface IReminderValidator
    {
    }
}
