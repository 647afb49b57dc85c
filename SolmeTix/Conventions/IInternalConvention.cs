namespace SolmeTix.Conventions
{
    /// <summary>
    /// Условность, экспортируемая через MEF и регистрируемая сервисом условностей.
    /// </summary>
    public interface IInternalConvention : IConvention
    {
    }
}
