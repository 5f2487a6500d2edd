// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): the therapy report data access
// (CNAM billing rows, the patient of an interaction), working on the in-memory database.
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Interface.Reporting;
using Encore.DataContainers;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// The therapy report data access.
    /// </summary>
    public class TherapyDataAccess : ITherapyDataAccess
    {
        private static Database Db
        {
            get { return Database.Current; }
        }

        /// <summary>Copies of the company's CNAM billing rows, by patient last and first name.</summary>
        public IList<CNAMBillingReportData> GetCNAMBillingReportData(int companyID)
        {
            return Db.CNAMBillingRows
                .Where(r => r.CompanyId == companyID)
                .Select(r => Database.Copy(r.Details))
                .OrderBy(d => d.PatientLastName).ThenBy(d => d.PatientFirstName)
                .ToList();
        }

        /// <summary>The patient of an interaction, or 0 when the interaction is unknown.</summary>
        public int GetPatientIDByInteraction(int interactionID)
        {
            return Db.Interactions.Where(i => i.InteractionID == interactionID).Select(i => i.PatientID)
                .Concat(Db.ComplianceVICs.Where(r => r.InteractionId == interactionID).Select(r => r.PatientId))
                .Concat(Db.ComplianceVIC90s.Where(r => r.InteractionId == interactionID).Select(r => r.PatientId))
                .Concat(Db.PhoneIns.Where(r => r.InteractionId == interactionID).Select(r => r.PatientId))
                .FirstOrDefault();
        }
    }
}
