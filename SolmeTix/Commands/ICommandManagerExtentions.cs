/*
 * Adds a parameterless RollbackTransaction that checks the manager and forwards null;
 * EditorBrowsable hides the class from IntelliSense.
 */
using System.ComponentModel;
using SolmeTix.Commands;
using SolmeTix.Utils;

namespace SolmeTix.Commands
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ICommandManagerExtentions
    {
        public static void RollbackTransaction(this ICommandManager commandManager)
        {
            Guard.Null(() => commandManager);

            commandManager.RollbackTransaction(null);
        }
    }
}
