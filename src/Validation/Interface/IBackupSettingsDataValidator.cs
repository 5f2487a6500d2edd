namespace Encore.BL.Validation.Interface
{
    public interface IBackupSettingsDataValidator
    {
    }
}
