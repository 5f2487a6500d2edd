/*
 * Runs every rule and gathers each failure into one ValidationResults instead of stopping at the
 * first, so the caller sees all problems at once. Only a null settings object ends early, with a
 * single result. Each result carries the offending value as its target and a distinct key, so
 * callers can tell the rules apart.
 */
using System;
using Encore.BL.Validation.Interface;
using Encore.DataContainers;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL.Validation
{
    /// <summary>
    /// Backup settings are valid when they name a company and a backup folder, an hour of the day
    /// (0-23) and a retention of at least one day.
    /// </summary>
    public class BackupSettingsDataValidator : IBackupSettingsDataValidator
    {
        public ValidationResults Validate(BackupSettingsData backupSettings)
        {
            ValidationResults results = new ValidationResults();
            // Returning here keeps the checks below from reading a null object; the target is null
            // because there is nothing to point at.
            if (backupSettings == null)
            {
                results.AddResult(new ValidationResult("The backup settings are missing.", null, "BackupSettingsDataVR_Required", null, null));
                return results;
            }
            if (backupSettings.CompanyId <= 0)
            {
                results.AddResult(new ValidationResult("The company is required.", backupSettings.CompanyId, "BackupSettingsDataVR_CompanyRequired", null, null));
            }
            if (String.IsNullOrWhiteSpace(backupSettings.BackupLocation))
            {
                results.AddResult(new ValidationResult("The backup location is required.", backupSettings.BackupLocation, "BackupSettingsDataVR_LocationRequired", null, null));
            }
            // Both ends are included: 0 and 23 pass, while -1 or 24 add the out-of-range result.
            if (backupSettings.BackupHour < 0 || backupSettings.BackupHour > 23)
            {
                results.AddResult(new ValidationResult("The backup hour must be between 0 and 23.", backupSettings.BackupHour, "BackupSettingsDataVR_HourOutOfRange", null, null));
            }
            // Zero or a negative count fails; 1 is the smallest accepted retention.
            if (backupSettings.RetentionDays < 1)
            {
                results.AddResult(new ValidationResult("Backups must be kept at least one day.", backupSettings.RetentionDays, "BackupSettingsDataVR_RetentionOutOfRange", null, null));
            }
            return results;
        }
    }
}
