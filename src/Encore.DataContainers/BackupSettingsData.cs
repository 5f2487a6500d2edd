namespace Encore.DataContainers
{
    public class BackupSettingsData
    {
    }
}
