// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): the business report data access
// (mask replacement, demographics, dispensing, company users, Medicare, VIC90, clinicians),
// reading the report tables and, for company users, the Users table of the in-memory database.
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// The business report data access. A user name stands for the company of that login (an
    /// unknown user sees nothing); reads hand out copies of the rows, as the reports change them.
    /// </summary>
    public class BusinessReportDataAccess : IBusinessReportDataAccess
    {
        private static Database Db
        {
            get { return Database.Current; }
        }

        /// <summary>Masks due for replacement from today up to lookAheadDays ahead, soonest first.</summary>
        public IList<MaskReplacementDetails> GetMaskReplacementList(string userName, int lookAheadDays)
        {
            DateTime today = DateTime.Today;
            return Rows(Db.MaskReplacementRows, CompanyOf(userName))
                .Where(d => d.ReplacementDate.Date >= today && d.ReplacementDate.Date <= today.AddDays(lookAheadDays))
                .OrderBy(d => d.ReplacementDate)
                .ToList();
        }

        /// <summary>The company's demographics rows when the user belongs to the company.</summary>
        public IList<FullDemographicsDetails> GetFullDemographicsList(string userName, int companyId)
        {
            return Rows(Db.FullDemographicsRows, CompanyOf(userName) == companyId ? companyId : 0)
                .OrderBy(d => d.LastName).ThenBy(d => d.FirstName)
                .ToList();
        }

        /// <summary>
        /// Prescriptions of the identity's company dated from startDate up to (not including)
        /// endDate, of the given offices (all when null) and interaction ids, only current ones
        /// when currentPrescription. The software version only labels the report.
        /// </summary>
        public IList<FullDispensingDetails> GetDispensingReportList(string softwareVersion, DateTime startDate, DateTime endDate, List<int> offices, List<int> interactionIDs, bool currentPrescription, EncoreIdentity identity)
        {
            return Db.DispensingRows
                .Where(r => r.CompanyId == identity.CompanyId && r.CompanyId != 0
                    && (offices == null || offices.Contains(r.OfficeId))
                    && interactionIDs.Contains(r.InteractionId)
                    && (!currentPrescription || r.CurrentPrescription)
                    && r.Details.RxDate >= startDate && r.Details.RxDate < endDate)
                .Select(r => Database.Copy(r.Details))
                .OrderBy(d => d.LastName).ThenBy(d => d.FirstName).ThenBy(d => d.RxDate)
                .ToList();
        }

        /// <summary>
        /// The logins of the user's company, by user name: names, office, status, active (active
        /// status and not locked) and the number of patients assigned to each.
        /// </summary>
        public IList<UserManagementDetails> GetUserManagementReportList(string userName)
        {
            int companyId = CompanyOf(userName);
            return Db.Users
                .Where(u => companyId != 0 && u.CompanyId == companyId)
                .OrderBy(u => u.UserName, StringComparer.OrdinalIgnoreCase)
                .Select(u => new UserManagementDetails
                {
                    UserName = u.UserName, FirstName = u.FirstName, LastName = u.LastName,
                    OfficeName = OfficeDataAccess.OfficeRow(u.OfficeId)?.Name,
                    Status = u.HasStatus(UserStatus.Deleted) ? "Deleted" : "Active",
                    Active = u.HasStatus(UserStatus.Active) && !u.Locked,
                    AssignedPatients = Db.UserPatients.Count(a => a.UserId == u.Id)
                })
                .ToList();
        }

        /// <summary>The company's Medicare rows when the user belongs to the company.</summary>
        public IList<CrossPatientMedicareDetails> GetCrossPatientMedicareList(string userName, int companyId)
        {
            return Rows(Db.CrossPatientMedicareRows, CompanyOf(userName) == companyId ? companyId : 0)
                .OrderBy(d => d.LastName).ThenBy(d => d.FirstName)
                .ToList();
        }

        /// <summary>The company's VIC90 rows whose interaction date is on or after since.</summary>
        public IList<CrossPatientVIC90Details> GetCrossPatientVIC90List(short companyId, DateTime since)
        {
            return Rows(Db.CrossPatientVIC90Rows, companyId)
                .Where(d => d.InteractionDate >= since)
                .OrderBy(d => d.PatientLastName).ThenBy(d => d.PatientFirstName).ThenBy(d => d.InteractionDate)
                .ToList();
        }

        /// <summary>The clinicians of the user's company as (id, first name, last name), by last name.</summary>
        public IList<Tuple<int, string, string>> GetClinicians(string userName)
        {
            int companyId = CompanyOf(userName);
            return Db.Clinicians
                .Where(c => companyId != 0 && c.CompanyId == companyId)
                .OrderBy(c => c.LastName).ThenBy(c => c.FirstName)
                .Select(c => Tuple.Create(c.Id, c.FirstName, c.LastName))
                .ToList();
        }

        /// <summary>The company of a login, 0 for an unknown user.</summary>
        private static int CompanyOf(string userName)
        {
            return UserDataAccess.CompanyIdOfUser(userName);
        }

        /// <summary>Copies of the rows of a company (none for company 0).</summary>
        private static IEnumerable<T> Rows<T>(List<Database.ReportRow<T>> table, int companyId) where T : class
        {
            return table.Where(r => companyId != 0 && r.CompanyId == companyId).Select(r => Database.Copy(r.Details));
        }
    }
}
