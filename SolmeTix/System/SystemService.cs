/*
 * Resolves a T the first time Value is read, from the ExportProvider registered as
 * SystemContainer, using the given contract name or T's default one, and caches it.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

namespace System
{
	public class SystemService<T>
	{
		private string _contractName;
		private T _value;
		private bool _isInitialized;

		public SystemService()
			: this(null)
		{
		}

		public SystemService(string contractName)
		{
			_contractName = contractName ?? AttributedModelServices.GetContractName(typeof(T));
		}

		public T Value
		{
			get
			{
				if (!_isInitialized)
				{
					var container = Type<ExportProvider>.GetInstance("SystemContainer");
					_value = container.GetExportedValue<T>(_contractName);
					// The flag, not the value, marks initialization, so a default value is not
					// fetched again.
					_isInitialized = true;
				}

				return _value;
			}
		}
	}
}
