namespace SolmeTix.Entities
{
    /// <summary>
    /// Begins a transaction on creation if the session supports it; any Dispose without a prior
    /// Commit rolls it back.
    /// </summary>
    internal class Transaction : ITransaction
    {
        private ISession _session;
        private bool _commited;

        public Transaction(ISession session)
        {
            _session = session;
            
            ITransactionable transactionSession = _session as ITransactionable;
            
            if (transactionSession != null)
                transactionSession.BeginTransaction();
        }

        public void Commit()
        {
            _session.SubmitChanges();
            // Set once the submit has succeeded, so Dispose rolls back a failed submit. The commit
            // ends the underlying transaction itself, even when it throws.
            _commited = true;
            ITransactionable transactionSession = _session as ITransactionable;
            
            if (transactionSession != null)
                transactionSession.CommitTransaction();
        }

        public void Dispose()
        {
            if (_commited)
                return;

            ITransactionable transactionSession = _session as ITransactionable;
            
            if (transactionSession != null)
                transactionSession.RollbackTransaction();
        }
    }
}
