// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): a row of a device reference table
// (unit modes, device models, therapy modes, data support types).
namespace Encore.DAL.SQLServer
{
    /// <summary>A named reference row under a parent (unit mode, device type or device model).</summary>
    public class DeviceReferenceRow
    {
        public int ID { get; set; }

        public int ParentID { get; set; }

        public string Name { get; set; }
    }
}
