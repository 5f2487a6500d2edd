// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): the MyDay dashboard's counts,
// lists and actions, computed from the MyDay items and reminders of the in-memory database.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Encore.BL.Interface.DataTransferObjects;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.People;
using Encore.DI;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// The MyDay dashboard of a user: the user's MyDay items that are not deleted (Status has no
    /// value but All, which passes every item), counted, listed by patient or company, acknowledged
    /// and deleted. The search type names no filter of its own here (its only value is LastName).
    /// </summary>
    public class MyDayDataAccess : IMyDayDataAccess
    {
        private static Database Db
        {
            get { return Database.Current; }
        }

        /// <summary>Sets each node's Count to the number of the user's items of the node's type.</summary>
        public void GetItemCounts(PatientSearchType searchType, string userName, ref IList<MyDayNavDataItem> dataSource, Status status)
        {
            List<Database.MyDayItemRow> items = ItemsOf(userName, status).ToList();
            foreach (MyDayNavDataItem node in dataSource)
            {
                node.Count = items.Count(i => (int)i.ItemType == node.ID);
            }
        }

        /// <summary>
        /// The patients with items of the types, one row a patient with its item count and latest
        /// item date, sorted by LastName, FirstName, ItemCount or LastItemDate (patient id otherwise);
        /// recordCount is the number of patients before paging.
        /// </summary>
        public IList<MyDayPatientInfo> GetPatientList(IList<MyDayNavItemType> itemTypes, PatientSearchType searchType, string userName, Status status, int page, int pageSize, string orderBy, string sortOrder, out int recordCount)
        {
            IPatientDataAccess patients = (IPatientDataAccess)DIContext.GetObject("PatientDataAccess");
            List<MyDayPatientInfo> rows = new List<MyDayPatientInfo>();
            foreach (IGrouping<int, Database.MyDayItemRow> group in OfTypes(ItemsOf(userName, status), itemTypes)
                .Where(i => i.PatientId != 0).GroupBy(i => i.PatientId))
            {
                Patient patient = patients.GetPatientDetail(group.Key, userName);
                rows.Add(new MyDayPatientInfo
                {
                    PatientID = group.Key,
                    PatientGuid = patient == null ? Guid.Empty : patient.GUID,
                    FirstName = patient == null ? null : patient.AssociatedPerson.FirstName,
                    LastName = patient == null ? null : patient.AssociatedPerson.LastName,
                    ItemCount = group.Count(),
                    LastItemDate = group.Max(i => i.CreatedDate)
                });
            }
            Func<MyDayPatientInfo, object> key;
            switch (orderBy)
            {
                case "LastName": key = p => p.LastName ?? String.Empty; break;
                case "FirstName": key = p => p.FirstName ?? String.Empty; break;
                case "ItemCount": key = p => p.ItemCount; break;
                case "LastItemDate": key = p => p.LastItemDate; break;
                default: key = p => p.PatientID; break;
            }
            recordCount = rows.Count;
            return Database.Page(ReminderDataAccess.SortBy(rows, key, sortOrder, p => p.PatientID), page, pageSize);
        }

        /// <summary>
        /// The user's items of the types that concern no patient, with the created date written for
        /// the culture, sorted by CreatedDate, Text or ItemType (item id otherwise); recordCount is
        /// the number of items before paging.
        /// </summary>
        public IList<MyDayCompanyItem> GetCompanyItems(IList<MyDayNavItemType> itemTypes, PatientSearchType searchType, string userName, Status status, int cultureLCID, int page, int pageSize, string orderBy, string sortOrder, out int recordCount)
        {
            CultureInfo culture = CultureInfo.GetCultureInfo(cultureLCID);
            List<MyDayCompanyItem> rows = OfTypes(ItemsOf(userName, status), itemTypes).Where(i => i.PatientId == 0)
                .Select(i => new MyDayCompanyItem
                {
                    ItemID = i.ItemID,
                    ItemType = i.ItemType,
                    Text = i.Text,
                    CreatedDate = i.CreatedDate,
                    CreatedDateText = i.CreatedDate.ToString("d", culture),
                    Acknowledged = i.Acknowledged
                }).ToList();
            Func<MyDayCompanyItem, object> key;
            switch (orderBy)
            {
                case "CreatedDate": key = c => c.CreatedDate; break;
                case "Text": key = c => c.Text ?? String.Empty; break;
                case "ItemType": key = c => c.ItemType.ToString(); break;
                default: key = c => c.ItemID; break;
            }
            recordCount = rows.Count;
            return Database.Page(ReminderDataAccess.SortBy(rows, key, sortOrder, c => c.ItemID), page, pageSize);
        }

        /// <summary>The number of the user's items of each type for the patient, one row a type.</summary>
        public IList<MyDayItemDetailCount> GetDetailTotals(IList<MyDayNavItemType> itemTypes, Status status, string userName, int patientID)
        {
            List<Database.MyDayItemRow> items = ItemsOf(userName, status).Where(i => i.PatientId == patientID).ToList();
            return itemTypes.Select(t => new MyDayItemDetailCount { ItemType = t, Count = items.Count(i => i.ItemType == t) }).ToList();
        }

        /// <summary>The reminders kept for the user about the patient, by due date.</summary>
        public IList<Reminder> GetRemindersDetail(Status status, string userName, int patientID)
        {
            return Db.Reminders.Where(r => r.PatientId == patientID && String.Equals(r.UserName, userName, StringComparison.OrdinalIgnoreCase))
                .OrderBy(r => r.DueDate).ThenBy(r => r.ReminderId).ToList()
                .Select(r => ReminderDataAccess.Read(r, userName)).ToList();
        }

        /// <summary>The user's items of the node type about the patient, newest first.</summary>
        public IList<PatientNotification> GetNotificationsDetail(MyDayNavItemType navType, Status status, string userName, int patientID)
        {
            return ItemsOf(userName, status).Where(i => i.ItemType == navType && i.PatientId == patientID)
                .OrderByDescending(i => i.CreatedDate).ThenBy(i => i.ItemID)
                .Select(i => new PatientNotification
                {
                    NotificationID = i.ItemID,
                    PatientID = i.PatientId,
                    ItemType = i.ItemType,
                    Text = i.Text,
                    CreatedDate = i.CreatedDate,
                    Acknowledged = i.Acknowledged
                }).ToList();
        }

        /// <summary>Marks acknowledged the user's items of the types about the patient in the company.</summary>
        public void AcknowledgeByPatient(IList<MyDayNavItemType> itemTypes, Status status, string userName, int companyId, int patientID)
        {
            Mark(itemTypes, status, userName, companyId, patientID, row => row.Acknowledged = true);
        }

        /// <summary>Marks deleted the user's items of the types about the patient in the company.</summary>
        public void DeleteByPatient(IList<MyDayNavItemType> itemTypes, Status status, string userName, int companyId, int patientID)
        {
            Mark(itemTypes, status, userName, companyId, patientID, row => row.Deleted = true);
        }

        private static void Mark(IList<MyDayNavItemType> itemTypes, Status status, string userName, int companyId, int patientID, Action<Database.MyDayItemRow> change)
        {
            for (int index = 0; index < Db.MyDayItems.Count; index++)
            {
                Database.MyDayItemRow row = Db.MyDayItems[index];
                if (!row.Deleted && row.CompanyId == companyId && row.PatientId == patientID && itemTypes.Contains(row.ItemType)
                    && String.Equals(row.UserName, userName, StringComparison.OrdinalIgnoreCase))
                {
                    row = Database.Copy(row);
                    change(row);
                    Db.MyDayItems[index] = row;
                }
            }
        }

        /// <summary>The user's items that are not deleted; Status has no value but All, which passes every item.</summary>
        private static IEnumerable<Database.MyDayItemRow> ItemsOf(string userName, Status status)
        {
            return Db.MyDayItems.Where(i => !i.Deleted && String.Equals(i.UserName, userName, StringComparison.OrdinalIgnoreCase));
        }

        private static IEnumerable<Database.MyDayItemRow> OfTypes(IEnumerable<Database.MyDayItemRow> items, IList<MyDayNavItemType> itemTypes)
        {
            return items.Where(i => itemTypes.Contains(i.ItemType));
        }
    }
}
