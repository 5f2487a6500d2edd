namespace Encore.SqlServer.Contract
{
    /// <summary>
    /// A transaction of the data tier that spans the writes of several data-access calls.
    /// </summary>
    public interface IDALTransaction
    {
        void BeginTransaction();

        void CommitTransaction();

        void RollbackTransaction();
    }
}
