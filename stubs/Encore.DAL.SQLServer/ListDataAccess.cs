// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): the drop-down lists and the
// user-maintained lists, read from and saved to the tables of the in-memory database.
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Communications;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Drop-down lists: the principal's company lists (contact types and reasons, insurance
    /// providers, clinicians), every physician and sleep lab, reference lists, a user's patients
    /// and a company's reminder groups.
    /// </summary>
    public class ListDataAccess : IListDataAccess
    {
        private static Database Db
        {
            get { return Database.Current; }
        }

        private static string FullName(string lastName, string firstName)
        {
            return lastName + ", " + firstName;
        }

        private static IList<GenericListItem> CompanyList(List<Database.ListItemRow> table)
        {
            int companyId = Database.CurrentCompanyId;
            return table.Where(r => r.CompanyId == companyId)
                .OrderBy(r => r.SortOrder).ThenBy(r => r.Description, StringComparer.OrdinalIgnoreCase)
                .Select(r => new GenericListItem(r.Id, r.Description))
                .ToList();
        }

        public IList<GenericListItem> GetContactTypeList()
        {
            return CompanyList(Db.ContactTypes);
        }

        public IList<GenericListItem> GetContactReasonList()
        {
            return CompanyList(Db.ContactReasons);
        }

        public IList<GenericListItem> GetInsuranceProviders()
        {
            int companyId = Database.CurrentCompanyId;
            return Db.InsuranceProviders.Where(r => r.CompanyId == companyId)
                .OrderBy(r => r.Name, StringComparer.OrdinalIgnoreCase)
                .Select(r => new GenericListItem(r.Id, r.Name))
                .ToList();
        }

        public IList<GenericListItem> GetClinicians()
        {
            int companyId = Database.CurrentCompanyId;
            return Db.Clinicians.Where(r => r.CompanyId == companyId)
                .Select(r => new GenericListItem(r.Id, FullName(r.LastName, r.FirstName)))
                .OrderBy(i => i.DataValue, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        private static IList<GenericListItem> PhysicianItems(IEnumerable<Database.PhysicianRow> rows)
        {
            return rows.Select(r => new GenericListItem(r.Id, FullName(r.LastName, r.FirstName)))
                .OrderBy(i => i.DataValue, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        public IList<GenericListItem> GetPhysicians()
        {
            return PhysicianItems(Db.Physicians);
        }

        public IList<GenericListItem> GetPhysicians(int companyId)
        {
            return PhysicianItems(Db.Physicians.Where(r => r.CompanyId == companyId));
        }

        public IList<GenericListItem> GetGenderList()
        {
            return Db.Genders.Select(g => new GenericListItem(g.DataID, g.DataValue)).ToList();
        }

        public IList<GenericListItem> GetMaritalStatusList()
        {
            return Db.MaritalStatuses.Select(g => new GenericListItem(g.DataID, g.DataValue)).ToList();
        }

        /// <summary>The patients assigned to the user, as "Last, First".</summary>
        public IList<GenericListItem> GetPatientsByUser(int uid)
        {
            return Db.UserPatients.Where(a => a.UserId == uid)
                .Select(a => PatientDataAccess.Row(a.PatientId))
                .Where(p => p != null)
                .Select(p => new GenericListItem(p.Id, FullName(p.Patient.AssociatedPerson.LastName, p.Patient.AssociatedPerson.FirstName)))
                .OrderBy(i => i.DataValue, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        public List<GenericListItem> GetSleepLabs()
        {
            return Db.Offices.Where(AppConfigDataAccess.IsSleepLab)
                .OrderBy(o => o.Name, StringComparer.OrdinalIgnoreCase)
                .Select(o => new GenericListItem(o.Id, o.Name))
                .ToList();
        }

        public IList<Physician> GetAllPhysiciansForCompanyList(string username)
        {
            int companyId = UserDataAccess.CompanyIdOfUser(username);
            return Db.Physicians.Where(r => r.CompanyId == companyId).Select(AppConfigDataAccess.ToPhysician).ToList();
        }

        public List<Physician> GetCompletePhysicians()
        {
            return Db.Physicians.Select(AppConfigDataAccess.ToPhysician).ToList();
        }

        public List<Office> GetCompleteSleepLabs()
        {
            return Db.Offices.Where(AppConfigDataAccess.IsSleepLab)
                .OrderBy(o => o.Name, StringComparer.OrdinalIgnoreCase)
                .Select(OfficeDataAccess.ReadOffice)
                .ToList();
        }

        public IList<ReminderGroup> GetReminderGroupsByCompany(int companyId)
        {
            return Db.ReadReminderGroups(companyId);
        }

        /// <summary>
        /// Saves the item to the row with its DataID in the list of the type: sleep labs (Center)
        /// take its value and External ID, physicians its External ID.
        /// </summary>
        public void SetListItem(EncoreListItem item, ListTypes listType)
        {
            switch (listType)
            {
                case ListTypes.Physician:
                    int index = Find(Db.Physicians.FindIndex(r => r.Id == item.DataID), item, listType);
                    Database.PhysicianRow physician = Database.Copy(Db.Physicians[index]);
                    physician.ExternalId = item.ExternalId;
                    Db.Physicians[index] = physician;
                    break;
                case ListTypes.Center:
                    index = Find(Db.Offices.FindIndex(o => o.Id == item.DataID && AppConfigDataAccess.IsSleepLab(o)), item, listType);
                    Office lab = Database.Copy(Db.Offices[index]);
                    lab.Name = item.DataValue;
                    lab.ExternalId = item.ExternalId;
                    Db.Offices[index] = lab;
                    break;
                default:
                    throw new ArgumentException("The " + listType + " list is not saved through the list data access.", "listType");
            }
        }

        private static int Find(int index, EncoreListItem item, ListTypes listType)
        {
            if (index < 0)
            {
                throw new ArgumentException("The " + listType + " list has no item with the id " + item.DataID + ".", "item");
            }
            return index;
        }
    }
}
