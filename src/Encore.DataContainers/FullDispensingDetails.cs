/*
 * Holds one prescription row of the dispensing report: the patient's identity, insurance and care
 * team, then the prescription's type, date, device and equipment. Because each row is one
 * prescription, a patient with several prescriptions would appear in several rows that repeat the
 * patient fields.
 */
using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// One prescription row of the dispensing report.
    /// </summary>
    public class FullDispensingDetails
    {
        public string PatientID { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        /// <summary>
        /// A bool despite the name, so it holds two states only, unlike the three-value
        /// ReminderStatus.
        /// </summary>
        public bool PatientStatus { get; set; }

        public DateTime SetupDate { get; set; }

        public string PatientReference { get; set; }

        public string PrimaryInsuranceProvider { get; set; }

        public string SleepLab { get; set; }

        public string PCPFirstName { get; set; }

        public string PCPLastName { get; set; }

        public string PCPTitle { get; set; }

        public string DMEOffice { get; set; }

        public string DMEClinicianFirstName { get; set; }

        public string DMEClinicianLastName { get; set; }

        public string DMEClinicianTitle { get; set; }

        /// <summary>Resource name of the prescription type, e.g. MaskPrescription; the report prints its text.</summary>
        public string RxType { get; set; }

        public DateTime RxDate { get; set; }

        public string SerialNumber { get; set; }

        public string TherapyDevice { get; set; }

        public string TherapyMode { get; set; }

        public bool PatientonModem { get; set; }

        /// <summary>Id of the modem the patient is on.</summary>
        public string EncoreID { get; set; }

        /// <summary>
        /// Each equipment kind is a single string, so a row names at most one mask, humidifier and
        /// accessory.
        /// </summary>
        public string Mask { get; set; }

        public string MastComment { get; set; }

        public string Humidifier { get; set; }

        public string Accessory { get; set; }
    }
}
