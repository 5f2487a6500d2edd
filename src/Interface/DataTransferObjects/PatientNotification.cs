/*
 * Holds one notification's data as plain settable properties with no logic; ItemType reuses the
 * MyDay navigation item types.
 */
using System;

namespace Encore.BL.Interface.DataTransferObjects
{
    /// <summary>
    /// A MyDay notification about a patient.
    /// </summary>
    public class PatientNotification
    {
        public int NotificationID { get; set; }

        public int PatientID { get; set; }

        public MyDayNavItemType ItemType { get; set; }

        public string Text { get; set; }

        public DateTime CreatedDate { get; set; }

        public bool Acknowledged { get; set; }
    }
}
