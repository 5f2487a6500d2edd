namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// One prescribed device setting (for example Mode or AutoTrialDuration) and its value.
    /// </summary>
    public class DeviceRxSetting
    {
        public string Name { get; set; }

        public object CurrentValue { get; set; }
    }
}
