// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): the patient tables of the
// in-memory database (patients, their persons, user assignments, group assignments,
// interactions, contacts and questionnaires, notes, questionnaire responses, published events)
// and the tables that other parts of the product write and a test fills (device status, bi-level
// trials, device downloads, patients' insurance providers).
using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.CustomQuestionnaire;
using Encore.DataContainers.People;

namespace Encore.DAL.SQLServer
{
    public partial class Database
    {
        /// <summary>Patients. A patient's id is its person's id (identity "Persons").</summary>
        public List<PatientRow> Patients = new List<PatientRow>();

        /// <summary>Person records of patients and of other people who are not users.</summary>
        public List<PersonData> Persons = new List<PersonData>();

        /// <summary>Which users (person ids) are assigned to which patients.</summary>
        public List<UserPatientRow> UserPatients = new List<UserPatientRow>();

        /// <summary>The patient groups (Database.PatientGroups) each patient belongs to within a company.</summary>
        public List<PatientGroupAssignmentRow> PatientGroupAssignments = new List<PatientGroupAssignmentRow>();

        /// <summary>
        /// Patient interactions of every kind (activation, contacts, questionnaires); InteractionID
        /// from NextIdentity("Interactions").
        /// </summary>
        public List<InteractionData> Interactions = new List<InteractionData>();

        /// <summary>Notes; NoteID from NextIdentity("Notes"). Author holds only the author's user id.</summary>
        public List<Note> Notes = new List<Note>();

        /// <summary>The answers of a custom questionnaire interaction.</summary>
        public List<QuestionnaireResponseRow> QuestionnaireResponses = new List<QuestionnaireResponseRow>();

        /// <summary>Events published by FrameworkEventPublisher, oldest first.</summary>
        public List<PublishedEventRow> PublishedEvents = new List<PublishedEventRow>();

        /// <summary>The status each therapy device last reported (written by the devices' downloads).</summary>
        public List<DeviceStatusDataContainer> DeviceStatuses = new List<DeviceStatusDataContainer>();

        /// <summary>Patients' bi-level trials: candidate flag, end date and active flag.</summary>
        public List<BiLevelTrialRow> BiLevelTrials = new List<BiLevelTrialRow>();

        /// <summary>Which device (serial number) each therapy download of a patient came from.</summary>
        public List<DeviceDownloadRow> DeviceDownloads = new List<DeviceDownloadRow>();

        /// <summary>The insurance providers of the patients.</summary>
        public List<PatientInsuranceRow> PatientInsurances = new List<PatientInsuranceRow>();

        public class UserPatientRow
        {
            public int PatientId;
            public int UserId;
            public string CreatedBy;
        }

        public class PatientGroupAssignmentRow
        {
            public int CompanyId;
            public int PatientId;
            public int PatientGroupId;
        }

        public class QuestionnaireResponseRow
        {
            public int InteractionId;
            public List<CustomQuestion> Questions;
        }

        public class PublishedEventRow
        {
            public object Event;
            public DateTime PublishedAt;
        }

        public class BiLevelTrialRow
        {
            public int PatientId;
            public bool Candidate;
            public DateTime EndDate;
            public bool? Active;
        }

        public class DeviceDownloadRow
        {
            public int PatientId;
            public string SerialNumber;
            public DateTime DownloadDate;
        }

        public class PatientInsuranceRow
        {
            public int PatientId;
            public int InsuranceProviderId;
        }
    }
}
