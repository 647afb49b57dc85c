using System;
using System.ComponentModel;
using SolmeTix.Utils;

namespace SolmeTix.Entities.Mappings {
	/// <summary>
	/// Располагает extention-методы, которые доступны на <see cref="FluentDataStoreMapper" />
	/// для управления соответствиями постоянного хранилища.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class FluentDataStoreMapperExtentionMethods {
		#region Entities Map

		/// <summary>
		/// Добавляет класс сущности для отображения.
		/// </summary>
		/// <param name="mapper">
		/// Объект <see cref="FluentDataStoreMapper" />, через который происходит отображение.
		/// </param>
		/// <param name="entityType">
		/// Тип класса сущности.
		/// </param>
		/// <returns>
		/// Объект <see cref="FluentDataStoreMapper" />.
		/// </returns>
		public static FluentDataStoreMapper AddEntity (this FluentDataStoreMapper mapper, Type entityType) {
			// entityType is not checked here. It is only used when the convention delegate runs.
			Guard.Null(() => mapper);
			mapper
				.AddConvention<EntitiesDataStoreParam>(x => x.AddEntity(entityType));

			return mapper;
		}

		/// <summary>
		/// Добавляет классы сущностей для отображения.
		/// </summary>
		/// <param name="mapper">
		/// Объект <see cref="FluentDataStoreMapper" />, через который происходит отображение.
		/// </param>
		/// <param name="entityTypes">
		/// Классы сущностей для отображения.
		/// </param>
		/// <returns>
		/// Объект <see cref="FluentDataStoreMapper" />.
		/// </returns>
		public static FluentDataStoreMapper AddEntities (this FluentDataStoreMapper mapper, params Type[] entityTypes) {
			// A params call with no arguments passes an empty array, which AddEntities then
			// receives.
			Guard.Null(() => mapper);
			mapper
				.AddConvention<EntitiesDataStoreParam>(x => x.AddEntities(entityTypes));

			return mapper;
		}

		/// <summary>
		/// Добавляет класс сущности для отображения под указанным именем.
		/// </summary>
		/// <param name="mapper">
		/// Объект <see cref="FluentDataStoreMapper" />, через который происходит отображение.
		/// </param>
		/// <param name="entityName">
		/// Имя класса постоянного хранилища сущности.
		/// </param>
		/// <param name="entityType">
		/// Тип класса постоянного хранилища сущности.
		/// </param>
		public static FluentDataStoreMapper AddEntity (this FluentDataStoreMapper mapper, String entityName, Type entityType) {
			Guard.Null(() => mapper);
			mapper
				.AddConvention<EntitiesDataStoreParam>(x => x.AddEntity(entityName, entityType));
			return mapper;
		}


		/// <summary>
		/// Добавляет класс сущности для отображения.
		/// </summary>
		/// <typeparam name="ENTITY">
		/// Тип класса сущности.
		/// </typeparam>
		/// <returns>
		/// Объект <see cref="FluentEntityMapper{ENTITY}" />, через который можно настроить отображение класса сущности.
		/// </returns>
		public static FluentEntityMapper<ENTITY> AddEntity<ENTITY> (this FluentDataStoreMapper mapper) {
			// Registers the type first, so the returned configurator works on an entity that is
			// already being mapped.
			AddEntity(mapper, typeof (ENTITY));
			// The new configurator takes the mapper's store name, priority and service, so its
			// settings apply to the same data store.
			return new FluentEntityMapper<ENTITY>(null, mapper.DataStoreName, mapper.Priority, mapper.Service);
		}

		/// <summary>
		/// Возвращает настройщик отображения класса сущности.
		/// </summary>
		/// <typeparam name="ENTITY">
		/// Тип класса сущности.
		/// </typeparam>
		/// <returns>
		/// Объект <see cref="FluentEntityMapper{ENTITY}" />, через который можно настроить отображение класса сущности.
		/// </returns>
		public static FluentEntityMapper<ENTITY> Entity<ENTITY> (this FluentDataStoreMapper mapper) {
			// Unlike AddEntity<ENTITY>, this does not register the type. It only gives a
			// configurator for an entity added elsewhere.
			Guard.Null(() => mapper);
			return new FluentEntityMapper<ENTITY>(null, mapper.DataStoreName, mapper.Priority, mapper.Service);
		}

		#endregion

		#region Build Data Store

		/// <summary>
		/// Устанавливает построитель постоянного хранилища.
		/// </summary>
		/// <param name="mapper">
		/// Объект <see cref="FluentDataStoreMapper" />, через который происходит отображение.
		/// </param>
		/// <param name="builder">
		/// Построитель постоянного хранилища.
		/// </param>
		/// <returns>
		/// Объект <see cref="FluentDataStoreMapper" />.
		/// </returns>
		public static FluentDataStoreMapper Builder (this FluentDataStoreMapper mapper, IDataStoreBuilder builder) {
			Guard.Null(() => mapper);
			mapper
				.AddConvention<BuilderDataStoreParam>(x => x.Builder = builder);

			return mapper;
		}

		/// <summary>
		/// Устанавливает построитель постоянного хранилища.
		/// </summary>
		/// <param name="mapper">
		/// Объект <see cref="FluentDataStoreMapper" />, через который происходит отображение.
		/// </param>
		/// <param name="build">
		/// Строит и инициализирует постоянное хранилище
		/// </param>
		/// <returns>
		/// Объект <see cref="FluentDataStoreMapper" />.
		/// </returns>
		public static FluentDataStoreMapper Builder (this FluentDataStoreMapper mapper, Func<DataStoreMapping, IDataStore> build) {
			// mapper is not guarded here. A null mapper is caught by the Guard in the
			// IDataStoreBuilder overload.
			mapper
				.Builder(new DataStoreBuilder(build));
			return mapper;
		}

		/// <summary>
		/// Adapts a delegate to IDataStoreBuilder so a lambda can be used as a store builder.
		/// </summary>
		private class DataStoreBuilder : IDataStoreBuilder {
			private readonly Func<DataStoreMapping, IDataStore> _build;

			public DataStoreBuilder (Func<DataStoreMapping, IDataStore> build) {
				_build = build;
			}

			public IDataStore BuildDataStore (DataStoreMapping mapping) {
				return _build(mapping);
			}
		}

		#endregion
		#region On Initialize

		/// <summary>
		/// Устанавливает делегат, который будет вызван для инициализации соединения до начала его использования.
		/// </summary>
		/// <param name="mapper">
		/// Объект <see cref="FluentDataStoreMapper" />, через который происходит отображение.
		/// </param>
		/// <param name="initialize">
		/// Делегат, который будет вызван для инициализации соединения.
		/// </param>
		/// <returns>
		/// Объект <see cref="FluentDataStoreMapper" />.
		/// </returns>
		public static FluentDataStoreMapper OnInitialize (this FluentDataStoreMapper mapper, Action<ISession> initialize) {
			mapper
				.AddConvention<InitializerDataStoreParam>(x => x.Initialize += initialize);
			return mapper;
		}

		#endregion
	}
}
