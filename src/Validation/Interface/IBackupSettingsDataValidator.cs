using Encore.DataContainers;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL.Validation.Interface
{
    /// <summary>
    /// Checks a company's backup settings before they are saved.
    /// </summary>
    public interface IBackupSettingsDataValidator
    {
        ValidationResults Validate(BackupSettingsData backupSettings);
    }
}
