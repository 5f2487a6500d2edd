/*
 * Holds one patient row of the full demographics report as settable properties with no logic:
 * identity, dates, address and contact details, insurance, care team, therapy and equipment
 * prescriptions, status and last interaction.
 */
using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// One patient row of the full demographics report.
    /// </summary>
    public class FullDemographicsDetails
    {
        /// <summary>
        /// A string, unlike the int PatientID of InteractionData.
        /// </summary>
        public string PatientID { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        /// <summary>DateTime.MinValue when there is no date.</summary>
        public DateTime DateOfBirth { get; set; }

        /// <summary>
        /// No empty-date value is documented for this or the other DateTime fields below; being
        /// non-nullable, they can't hold null.
        /// </summary>
        public DateTime SetupDate { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string PostalCode { get; set; }

        /// <summary>
        /// Typed string, not the Country enum of this namespace, so nothing here maps CA and Canada
        /// to one value.
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// Phone, fax and email are plain strings with no format checks in this class.
        /// </summary>
        public string HomePhone { get; set; }

        public string WorkPhone { get; set; }

        public string AlternatePhone { get; set; }

        public string Fax { get; set; }

        public string Email { get; set; }

        public string BestContactTime { get; set; }

        public string PatientReference { get; set; }

        public string PrimaryInsuranceProvider { get; set; }

        public string PrimaryInsurancePlan { get; set; }

        public string SecondaryInsuranceProvider { get; set; }

        public string SecondaryInsurancePlan { get; set; }

        public string DMEOffice { get; set; }

        public string DMEClinicianFirstName { get; set; }

        public string DMEClinicianLastName { get; set; }

        public string DMEClinicianTitle { get; set; }

        public string PCPFirstName { get; set; }

        public string PCPLastName { get; set; }

        public string PCPTitle { get; set; }

        public string SleepPhysicianFirstName { get; set; }

        public string SleepPhysicianLastName { get; set; }

        public string SleepPhysicianTitle { get; set; }

        public string SleepLabName { get; set; }

        /// <summary>
        /// Therapy mode and device are plain strings, not DeviceData or ids.
        /// </summary>
        public string TherapyMode { get; set; }

        public string TherapyDevice { get; set; }

        public DateTime TherapyRxDate { get; set; }

        public string Mask { get; set; }

        public DateTime MaskRxDate { get; set; }

        public string Humidifier { get; set; }

        public DateTime HumidifierRxDate { get; set; }

        public bool Active { get; set; }

        public DateTime LastInteractionDate { get; set; }

        /// <summary>
        /// Uses the same InteractionTypes enum as InteractionData.InteractionType.
        /// </summary>
        public InteractionTypes LastInteractionType { get; set; }
    }
}
