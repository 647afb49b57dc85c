using System;

namespace SolmeTix.Proxy {
	/// <summary>
	/// Marks a class as the implementation of the given interface type; at most one per class, and
	/// subclasses do not inherit it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class ImplementationAttribute : Attribute {
		/// <summary>
		/// Конструктор по типу реализуемого интерфейса.
		/// </summary>
		/// <param name="interfaceType">Тип реализуемого интерфейса.</param>
		public ImplementationAttribute (Type interfaceType) {
			InterfaceType = interfaceType;
		}

		#region properties
		/// <summary>
		/// Тип реализуемого интерфейса.
		/// </summary>
		public Type InterfaceType { get; private set; }
		#endregion
	}
}
