using System;

namespace SolmeTix.Events
{
    /// <summary>
    /// Ссылка на делегат.
    /// </summary>
    public interface IDelegateReference
    {
        /// <summary>
        /// Делегат.
        /// </summary>
        Delegate Target { get; }
    }
}
