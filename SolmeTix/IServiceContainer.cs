using System;

namespace SolmeTix
{
    /// <summary>
    /// A generic services container where all components expected to be registered at run time.
    /// </summary>
    public interface IServiceContainer : IServiceLocator, IDisposable
    {
        /// <summary>
        /// A singleton registration returns one shared instance per contract name.
        /// </summary>
        void RegisterType(Type serviceType, Type implType, string contractName, bool isSingletone);
        void RegisterFactory(Type serviceType, Func<IServiceContainer, object> factory, string contractName, bool isSingletone);
        void RegisterInstance(Type serviceType, object instance, string contractName);

        /// <summary>
        /// Child containers expose their creator through Parent.
        /// </summary>
        IServiceContainer CreateChildContainer();
        IServiceContainer Parent { get; }
    }
}
