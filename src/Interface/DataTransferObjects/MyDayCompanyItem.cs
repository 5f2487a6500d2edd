using System;

namespace Encore.BL.Interface.DataTransferObjects
{
    /// <summary>
    /// A MyDay item of the user's company that concerns no single patient (e.g. a device item).
    /// </summary>
    public class MyDayCompanyItem
    {
        public int ItemID { get; set; }

        public MyDayNavItemType ItemType { get; set; }

        public string Text { get; set; }

        public DateTime CreatedDate { get; set; }

        /// <summary>The created date written for the culture the caller asked for.</summary>
        public string CreatedDateText { get; set; }

        public bool Acknowledged { get; set; }
    }
}
