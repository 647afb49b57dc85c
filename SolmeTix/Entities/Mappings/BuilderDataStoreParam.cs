/*
 * Store parameter holding the builder that defines the data store. Setting Builder runs the
 * base-class CheckBuilded before the value is stored.
 */
namespace SolmeTix.Entities.Mappings
{
    /// <summary>
    /// Данные, определяющие хранилище.
    /// </summary>
    public sealed class BuilderDataStoreParam : DataStoreParameter
    {
        /// <summary>
        /// Строитель хранилища.
        /// </summary>
        public IDataStoreBuilder Builder
        {
            get { return _builder; }
            set
            {
                CheckBuilded();

                _builder = value;
            }
        }
        #region Fields
        private IDataStoreBuilder _builder;
        #endregion
    }
}
