// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): user-related reads on the
// in-memory database (patient groups, and the users, offices and companies of logins).
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.People;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Patient groups from the PatientGroups table; helpers for the other data accesses that read
    /// the Users table.
    /// </summary>
    public class UserDataAccess : IUserDataAccess
    {
        private static Database Db
        {
            get { return Database.Current; }
        }

        public IList<PatientGroup> GetPatientGroupsByCompany(int companyId)
        {
            return Db.PatientGroups
                .Where(g => g.CompanyId == companyId)
                .OrderBy(g => g.Name, StringComparer.OrdinalIgnoreCase)
                .Select(g => new PatientGroup { ID = g.Id, Name = g.Name, Description = g.Description })
                .ToList();
        }

        internal static UserRow UserByName(string username)
        {
            return Db.Users.FirstOrDefault(u => string.Equals(u.UserName, username, StringComparison.OrdinalIgnoreCase));
        }

        internal static int OfficeIdOfUser(string username)
        {
            UserRow user = UserByName(username);
            return user == null ? 0 : user.OfficeId;
        }

        internal static int CompanyIdOfUser(string username)
        {
            UserRow user = UserByName(username);
            return user == null ? 0 : user.CompanyId;
        }

        /// <summary>The office of the user whose person id (the user id) this is, or 0.</summary>
        internal static int OfficeIdOfPerson(int personId)
        {
            UserRow user = Db.Users.FirstOrDefault(u => u.Id == personId);
            return user == null ? 0 : user.OfficeId;
        }

        /// <summary>The DME office of the patient, or 0.</summary>
        internal static int OfficeIdOfPatient(int patientId)
        {
            PatientRow patient = PatientDataAccess.Row(patientId);
            return patient == null || patient.Patient.DmeOffice == null ? 0 : patient.Patient.DmeOffice.Id;
        }

        /// <summary>
        /// Whether the user passes the rule expression: the comma-separated roles it admits, of
        /// which the user must hold one. A null or empty expression admits every user.
        /// </summary>
        internal static bool PassesRule(UserRow user, string ruleExpression)
        {
            if (string.IsNullOrWhiteSpace(ruleExpression))
            {
                return true;
            }
            return ruleExpression.Split(',').Select(r => r.Trim()).Any(r => user.Roles.Any(role => role.ToString() == r));
        }

        /// <summary>The office's users of the status that pass the rule, by last and first name.</summary>
        internal static IList<UserPersonProfile> UsersOfOffice(int officeId, UserStatus userStatus, string ruleExpression)
        {
            return Db.Users
                .Where(u => u.OfficeId == officeId && u.HasStatus(userStatus) && PassesRule(u, ruleExpression))
                .OrderBy(u => u.LastName, StringComparer.OrdinalIgnoreCase).ThenBy(u => u.FirstName, StringComparer.OrdinalIgnoreCase)
                .Select(u => u.ToProfile())
                .ToList();
        }
    }
}
