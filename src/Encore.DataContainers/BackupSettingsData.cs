namespace Encore.DataContainers
{
    /// <summary>
    /// Where and when a company's data is backed up.
    /// </summary>
    public class BackupSettingsData
    {
        public int CompanyId { get; set; }
        /// <summary>The folder the backups are written to.</summary>
        public string BackupLocation { get; set; }
        /// <summary>The hour of the day (0-23) the backup runs.</summary>
        public int BackupHour { get; set; }
        /// <summary>How many days a backup is kept.</summary>
        public int RetentionDays { get; set; }
    }
}
