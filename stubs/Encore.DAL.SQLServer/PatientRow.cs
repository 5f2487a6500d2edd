// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): one row of the Patients table.
using Encore.DataContainers.People;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// A stored patient: a copy of the patient (replace it, never change it in place, so a
    /// rollback restores it), its company, status, the person ids of its clinician, sleep doctor
    /// and primary care physician, and what other parts of the product write (photo, EDI status,
    /// start-of-day hour, usage score).
    /// </summary>
    public class PatientRow
    {
        public Patient Patient;

        public int CompanyId;

        public bool Active;

        public int ClinicianId;

        public int SleepDoctorId;

        public int PcpId;

        public string CreatedBy;

        /// <summary>The photo thumbnail (PNG bytes), or null.</summary>
        public byte[] Photo;

        /// <summary>The EDI job status as stored: 0 to 11 (EDIJobStatus order).</summary>
        public int EDIStatus;

        public int StartOfDayHour;

        public int UsageDays;

        public float UsagePercent;

        public int Id
        {
            get { return this.Patient.PatientID; }
        }
    }
}
