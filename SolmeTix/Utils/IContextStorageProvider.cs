using System.ComponentModel.Composition;

namespace SolmeTix.Utils
{
    /// <summary>
    /// Поставщик хранилища контекста.
    /// </summary>
    public interface IContextStorageProvider
    {
        /// <summary>
        /// Returns the storage for the current context.
        /// </summary>
        IContextStorage GetCurrentStorage();
    }
}
