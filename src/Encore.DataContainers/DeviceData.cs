namespace Encore.DataContainers
{
    /// <summary>
    /// A therapy device as a prescription names it: its equipment id, model and serial number.
    /// </summary>
    public class DeviceData
    {
        public int DeviceID { get; set; }

        public string Model { get; set; }

        public string SerialNumber { get; set; }
    }
}
