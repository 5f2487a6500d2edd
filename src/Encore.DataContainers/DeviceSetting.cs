namespace Encore.DataContainers
{
    /// <summary>
    /// One setting of a device prescription: the settings set it belongs to, its name and value.
    /// </summary>
    public class DeviceSetting
    {
        public int PrescriptionID { get; set; }

        public int SettingsIndex { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
