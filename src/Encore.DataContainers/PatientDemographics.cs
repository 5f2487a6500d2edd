namespace Encore.DataContainers
{
    /// <summary>
    /// The patient header: the patient's clinician, sleep doctor and primary care physician
    /// (person ids), the facility shown with it and the patient's time-zone offset.
    /// </summary>
    public class PatientDemographics
    {
        public int PatientID { get; set; }

        public int ClinicianID { get; set; }

        public int SleepDoctorID { get; set; }

        public int PcpID { get; set; }

        public string FacilityName { get; set; }

        public string FacilityAddress { get; set; }

        public string FacilityAddress2 { get; set; }

        public string FacilityCity { get; set; }

        public string FacilityState { get; set; }

        public string FacilityPostalCode { get; set; }

        public object FacilityLogo { get; set; }

        public double TimeZoneOffset { get; set; }
    }
}
