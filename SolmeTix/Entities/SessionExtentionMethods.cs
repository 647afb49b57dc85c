/*
 * Starts a transaction on any session by wrapping it in a new Transaction; hidden from editor
 * browsing.
 */
using System.ComponentModel;
using SolmeTix.Entities;

namespace SolmeTix.Entities
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class SessionExtentionMethods
    {
        public static ITransaction BeginTransaction(this ISession session)
        {
            return new Transaction(session);
        }
    }
}
