namespace SolmeTix.Actions.Objects
{
	/// <summary>
	/// Аргументы изменения для действий, использующих объект в качестве аргумента.
	/// </summary>
	public class ObjectEditActionArgs<TYPE>
	{
		/// <summary>
		/// Объект, над которым выполняется изменение.
		/// </summary>
		public readonly TYPE Object;

		/// <summary>
		/// Если <c>null</c>, изменяется объект непосредственно, иначе производится изменение указанного свойства.
		/// </summary>
		public readonly string PropertyName;

		/// <summary>
		/// Создает экземпляр класса.
		/// </summary>
		public ObjectEditActionArgs(TYPE obj, string propertyName) {
			// Neither value is checked; a null propertyName means the object itself is changed.
			this.Object = obj;
			this.PropertyName = propertyName;
		}
	}
}
