using System;

namespace SolmeTix
{
	/// <summary>
	/// Делает значение в свойстве недоступным для записи в хранилище ( например в БД )
	/// </summary>
	public class NonPersistentAttribute : Attribute
	{
	}
}
