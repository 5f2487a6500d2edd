// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): the tables of reminders, reminder
// groups and their templates, the reminder sort-by and filter-by lists, MyDay items, and
// questionnaire templates with their questions.
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.BL.Interface.DataTransferObjects;
using Encore.DataContainers.Communications;
using Encore.DataContainers.CustomQuestionnaire;

namespace Encore.DAL.SQLServer
{
    public partial class Database
    {
        /// <summary>Reminders; ReminderId from NextIdentity("Reminders"). Completed and deleted ones stay, marked.</summary>
        public List<ReminderRow> Reminders = new List<ReminderRow>();

        /// <summary>Reminder groups of the companies; ReminderGroupID from NextIdentity("ReminderGroups").</summary>
        public List<ReminderGroupRow> ReminderGroups = new List<ReminderGroupRow>();

        /// <summary>The templates of the reminder groups; ReminderTemplateID from NextIdentity("ReminderTemplates").</summary>
        public List<ReminderTemplateRow> ReminderTemplates = new List<ReminderTemplateRow>();

        /// <summary>Reference data: the entries of the reminder 'Sort By' and 'Filter By' lists, with their defaults.</summary>
        public List<ReminderListRow> ReminderLists = new List<ReminderListRow>
        {
            new ReminderListRow { ListName = ReminderListRow.SortBy, Value = "DueDate", IsDefault = true },
            new ReminderListRow { ListName = ReminderListRow.SortBy, Value = "FullName" },
            new ReminderListRow { ListName = ReminderListRow.SortBy, Value = "PatientID" },
            new ReminderListRow { ListName = ReminderListRow.SortBy, Value = "ReminderText" },
            new ReminderListRow { ListName = ReminderListRow.FilterBy, Value = "AllActive", IsDefault = true },
            new ReminderListRow { ListName = ReminderListRow.FilterBy, Value = "DueDate" }
        };

        /// <summary>
        /// What the product's other parts put on users' MyDay dashboards (alerts, tasks, notifications,
        /// device items); a test or the example fills it. ItemID from NextIdentity("MyDayItems").
        /// </summary>
        public List<MyDayItemRow> MyDayItems = new List<MyDayItemRow>();

        /// <summary>Questionnaire templates; QuestionnaireTemplateID from NextIdentity("QuestionnaireTemplates").</summary>
        public List<CustomQuestionnaire> QuestionnaireTemplates = new List<CustomQuestionnaire>();

        /// <summary>The questions of the templates (Answer unused); QuestionID from NextIdentity("QuestionnaireQuestions").</summary>
        public List<CustomQuestion> QuestionnaireQuestions = new List<CustomQuestion>();

        /// <summary>The reminder groups of a company, each with its templates, by name.</summary>
        public List<ReminderGroup> ReadReminderGroups(int companyId)
        {
            return ReminderGroups.Where(g => g.CompanyId == companyId)
                .OrderBy(g => g.Name, StringComparer.OrdinalIgnoreCase)
                .Select(ReadReminderGroup)
                .ToList();
        }

        /// <summary>A reminder group row as a ReminderGroup with its templates in id order.</summary>
        public ReminderGroup ReadReminderGroup(ReminderGroupRow row)
        {
            ReminderGroup group = new ReminderGroup
            {
                ReminderGroupID = row.ReminderGroupID,
                Name = row.Name,
                IsDefault = row.IsDefault,
                CompanyId = row.CompanyId
            };
            foreach (ReminderTemplateRow t in ReminderTemplates.Where(t => t.ReminderGroupID == row.ReminderGroupID).OrderBy(t => t.ReminderTemplateID))
            {
                group.ReminderTemplates.Add(new ReminderTemplate { ReminderTemplateID = t.ReminderTemplateID, Text = t.Text, Interval = t.Interval, IntervalType = t.IntervalType });
            }
            return group;
        }

        /// <summary>A reminder about a patient, kept for a user of a company.</summary>
        public class ReminderRow
        {
            public int ReminderId;
            public Guid ReminderGuid;
            public int PatientId;
            public DateTime DueDate;
            public string ReminderText;
            public bool Completed;
            public bool Deleted;
            /// <summary>The user the reminder is kept for.</summary>
            public string UserName;
            public int CompanyId;
        }

        public class ReminderGroupRow
        {
            public int ReminderGroupID;
            public int CompanyId;
            public string Name;
            public bool IsDefault;
        }

        public class ReminderTemplateRow
        {
            public int ReminderTemplateID;
            public int ReminderGroupID;
            public string Text;
            public int Interval;
            public ReminderIntervalType IntervalType;
        }

        /// <summary>One entry of a reminder list ('SortBy' or 'FilterBy').</summary>
        public class ReminderListRow
        {
            public const string SortBy = "SortBy";
            public const string FilterBy = "FilterBy";
            public string ListName;
            public string Value;
            public bool IsDefault;
        }

        /// <summary>
        /// One item on a user's MyDay dashboard: its node type, the user and company it is for, the
        /// patient it concerns (0 for a company item), its text and creation time, and its marks.
        /// </summary>
        public class MyDayItemRow
        {
            public int ItemID;
            public MyDayNavItemType ItemType;
            public string UserName;
            public int CompanyId;
            public int PatientId;
            public string Text;
            public DateTime CreatedDate;
            public bool Acknowledged;
            public bool Deleted;
        }
    }
}
