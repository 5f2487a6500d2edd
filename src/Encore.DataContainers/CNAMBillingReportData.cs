/*
 * Holds one CNAM billing report row, the element of the list
 * ITherapyDataAccess.GetCNAMBillingReportData returns for a company; it only carries values and
 * derives none.
 */
using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// One row of the CNAM billing report: a patient's device and usage over a billing cycle.
    /// </summary>
    public class CNAMBillingReportData
    {
        public string CompanyName { get; set; }

        public string DeviceSerialNumber { get; set; }

        public string ModemEncoreID { get; set; }

        public string HomecareProviderID { get; set; }

        public string PatientLastName { get; set; }

        public string PatientFirstName { get; set; }

        /// <summary>
        /// A non-nullable DateTime, so an unset date reads as DateTime.MinValue; the same holds for
        /// the four dates below.
        /// </summary>
        public DateTime PatientDateOfBirth { get; set; }

        public string PayerCode { get; set; }

        public string PatientPayerID { get; set; }

        public string Other1 { get; set; }

        public string Other2 { get; set; }

        public string Other3 { get; set; }

        public DateTime SetupDate { get; set; }

        public DateTime BillingStartDate { get; set; }

        public DateTime CycleStartDate { get; set; }

        public DateTime CycleEndDate { get; set; }

        public double TotalUsage { get; set; }

        public int DaysMeetingUsageThreshold { get; set; }

        /// <summary>
        /// Set as given; nothing here derives it from TotalUsage or DaysMeetingUsageThreshold.
        /// </summary>
        public bool Compliant { get; set; }

        public string ReimbursementCode { get; set; }

        public string ModelNumber { get; set; }
    }
}
