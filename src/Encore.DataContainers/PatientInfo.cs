namespace Encore.DataContainers
{
    /// <summary>
    /// A patient found by a device serial number.
    /// </summary>
    public class PatientInfo
    {
        public int PatientID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string DeviceSerialNumber { get; set; }
    }
}
