// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): works on the in-memory database.
namespace Encore.DAL.SQLServer.Prescription
{
    public class DeviceRxDataAccess
    {
    }
}
