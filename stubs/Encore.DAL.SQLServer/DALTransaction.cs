// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): a transaction on the in-memory database.
using Encore.SqlServer.Contract;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// A transaction on the in-memory database: BeginTransaction takes a snapshot of every table,
    /// RollbackTransaction puts it back so every write since Begin is undone, CommitTransaction keeps the writes.
    /// </summary>
    public class DALTransaction : IDALTransaction
    {
        private object snapshot;

        public void BeginTransaction()
        {
            snapshot = Database.Current.TakeSnapshot();
        }

        public void CommitTransaction()
        {
            snapshot = null;
        }

        public void RollbackTransaction()
        {
            if (snapshot != null)
            {
                Database.Current.RestoreSnapshot(snapshot);
                snapshot = null;
            }
        }
    }
}
