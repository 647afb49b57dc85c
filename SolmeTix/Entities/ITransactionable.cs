/*
 * Begin, commit and rollback transaction calls without a transaction object.
 */
namespace SolmeTix.Entities
{
    public interface ITransactionable
    {
        void BeginTransaction();
        void CommitTransaction();
        void RollbackTransaction();
    }
}
