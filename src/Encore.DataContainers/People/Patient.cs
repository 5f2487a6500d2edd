using System;
using System.Collections.Generic;
using Encore.DataContainers.BusinessUnits;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// A patient: the person, the company's own patient id (UUID), the DME office and sleep lab,
    /// the clinician, sleep doctor and primary care physician assigned, and the patient groups.
    /// The patient id is the id of the patient's person.
    /// </summary>
    public class Patient
    {
        public Patient()
        {
            this.AssociatedPerson = new Person();
            this.DmeOffice = new Office();
            this.SleepLab = new Office();
            this.PrimaryClinician = new ClinicalUser();
            this.SleepDoc = new Physician();
            this.Pcp = new Physician();
            this.PatientGroups = new List<PatientGroup>();
        }

        public int PatientID { get; set; }

        public Guid GUID { get; set; }

        /// <summary>The company's own id for the patient (the patient UUID).</summary>
        public string CompanyPatientId { get; set; }

        /// <summary>The government id (such as a social security number) PatientExists looks for.</summary>
        public string GovtID { get; set; }

        public Person AssociatedPerson { get; set; }

        public Office DmeOffice { get; set; }

        public Office SleepLab { get; set; }

        public ClinicalUser PrimaryClinician { get; set; }

        public Physician SleepDoc { get; set; }

        public Physician Pcp { get; set; }

        public IList<PatientGroup> PatientGroups { get; set; }

        /// <summary>
        /// Checks what saving a patient cannot do without: a first and last name, a DME office and
        /// the clinician, sleep doctor and primary care physician entries (each with its person,
        /// whose id 0 means nobody is assigned).
        /// </summary>
        public ValidationResults Validate()
        {
            ValidationResults results = new ValidationResults();
            if (this.AssociatedPerson == null || String.IsNullOrEmpty(this.AssociatedPerson.LastName))
            {
                Add(results, "PatientVR_LastNameRequired", "The patient's last name is required.");
            }
            if (this.AssociatedPerson == null || String.IsNullOrEmpty(this.AssociatedPerson.FirstName))
            {
                Add(results, "PatientVR_FirstNameRequired", "The patient's first name is required.");
            }
            if (this.DmeOffice == null)
            {
                Add(results, "PatientVR_DmeOfficeRequired", "The patient's DME office is required.");
            }
            if (this.PrimaryClinician == null || this.PrimaryClinician.AssociatedPerson == null)
            {
                Add(results, "PatientVR_PrimaryClinicianMissing", "The patient's clinician entry is missing.");
            }
            if (this.SleepDoc == null || this.SleepDoc.AssociatedPerson == null)
            {
                Add(results, "PatientVR_SleepDocMissing", "The patient's sleep doctor entry is missing.");
            }
            if (this.Pcp == null || this.Pcp.AssociatedPerson == null)
            {
                Add(results, "PatientVR_PcpMissing", "The patient's primary care physician entry is missing.");
            }
            return results;
        }

        private void Add(ValidationResults results, string key, string message)
        {
            results.AddResult(new ValidationResult(message, this, key, null, null));
        }
    }
}
