// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): a row of the queue of modem
// configuration requests that the modem service sends to devices.
using System;

namespace Encore.DAL.SQLServer
{
    /// <summary>A queued request to send a configuration of a type to a patient's device.</summary>
    public class ModemConfigRequest
    {
        public int ID { get; set; }

        public string SerialNumber { get; set; }

        public int DeviceRxID { get; set; }

        public int ConfigTypeID { get; set; }

        public int PatientID { get; set; }

        public DateTime QueuedTime { get; set; }
    }
}
