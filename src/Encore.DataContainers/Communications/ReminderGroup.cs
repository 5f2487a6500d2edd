using System.Collections.Generic;

namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// A company's named group of reminder templates; a default group is applied to new patients.
    /// </summary>
    public class ReminderGroup
    {
        public ReminderGroup()
        {
            this.ReminderTemplates = new List<ReminderTemplate>();
        }

        /// <summary>Identity of the group; 0 for a group not yet saved.</summary>
        public int ReminderGroupID { get; set; }

        public string Name { get; set; }

        /// <summary>True for the company's default group.</summary>
        public bool IsDefault { get; set; }

        /// <summary>The company the group belongs to.</summary>
        public int CompanyId { get; set; }

        public IList<ReminderTemplate> ReminderTemplates { get; set; }
    }
}
