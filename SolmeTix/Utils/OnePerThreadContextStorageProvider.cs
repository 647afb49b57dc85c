namespace SolmeTix.Utils
{
    /// <summary>
    /// Поставщик одного хранилища контекста, отдельного для каждого потока.
    /// </summary>
    public class OnePerThreadContextStorageProvider : IContextStorageProvider
    {
        private readonly OnePerThreadContextStorage _storage = new OnePerThreadContextStorage();

        public IContextStorage GetCurrentStorage()
        {
            return _storage;
        }
    }
}
