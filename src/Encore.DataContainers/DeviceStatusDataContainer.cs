namespace Encore.DataContainers
{
    /// <summary>
    /// The status a therapy device last reported: its auto-trial mode and progress.
    /// </summary>
    public class DeviceStatusDataContainer
    {
        public string SerialNumber { get; set; }

        public bool? IsInAutoTrialMode { get; set; }

        public bool? IsInCPAPCheckMode { get; set; }

        public bool? ContinuousTherapyHoursAchieved { get; set; }

        public bool? MinimumTherapyHoursAchieved { get; set; }

        public int? AutoTrialRxDaysIssued { get; set; }

        public int? AutoTrialRxDaysUsed { get; set; }
    }
}
