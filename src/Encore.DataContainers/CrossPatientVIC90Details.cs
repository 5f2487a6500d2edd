/*
 * Holds one VIC90 interaction row of the cross-patient VIC90 report: the patient's identity and
 * insurance, the code with its date span, and usage figures.
 */
using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// One VIC90 interaction row of the cross-patient VIC90 report.
    /// </summary>
    public class CrossPatientVIC90Details
    {
        public string PatientID { get; set; }

        public string PatientLastName { get; set; }

        public string PatientFirstName { get; set; }

        public string PatientMiddleName { get; set; }

        public string PatientOffice { get; set; }

        /// <summary>
        /// This date and those down to EndDate are non-nullable, while Best30StartDate below is
        /// DateTime?, so only it can be left empty.
        /// </summary>
        public DateTime PatientSetupDate { get; set; }

        public DateTime InteractionDate { get; set; }

        public string PrimaryInsuranceProvider { get; set; }

        public string PrimaryInsurancePlanName { get; set; }

        public string BenefitManagerID { get; set; }

        public string VIC90Code { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        /// <summary>Days the VIC90 code spans; the 90-day figures are reported only for 90.</summary>
        public int TotalNumberOfDays { get; set; }

        /// <summary>
        /// Nullable, so a figure not reported for the row is null rather than 0.
        /// </summary>
        public int? CompliantDaysIn90DayPeriod { get; set; }

        public int? DaysWithUsageIn90DayPeriod { get; set; }

        public DateTime? Best30StartDate { get; set; }

        public int? CompliantDaysIn30DayPeriod { get; set; }

        public double? AverageTherapyHoursPerDayOverLast30 { get; set; }

        public double? AverageTherapyHoursPerDayOverLast90 { get; set; }
    }
}
