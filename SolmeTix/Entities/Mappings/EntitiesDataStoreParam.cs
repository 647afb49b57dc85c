#region Usings
using System;
using System.Collections.Generic;
using SolmeTix.Utils;
using System.Reflection;
#endregion

namespace SolmeTix.Entities.Mappings
{
    /// <summary>
    ///   Параметер хранилища, описывающий структуру хранилища в виде набора сущностей.
    /// </summary>
    public sealed class EntitiesDataStoreParam : DataStoreParameter
    {
        #region Fields and Properties
        /// <summary>
        ///   Описания сущностей.
        /// </summary>
        public IEnumerable<EntityMapping> Entities
        {
            // Only entities in the by-name dictionary are listed, so an entity removed by name is
            // no longer returned here.
            get { return _entitiesByName.Values; }
        }
        #endregion
        #region Public and Protrected Methods
        /// <summary>
        /// Добавление сущности с заданным типом.
        /// </summary>
        /// <param name="entityType">Тип сущности.</param>
        /// <returns>Описание новой сущности. Null, если сущность не была добавлена, например из-за дубликации имен.</returns>
        public EntityMapping AddEntity(Type entityType)
        {           
            // A null name is passed through; EntityMapping decides what name the entity gets when
            // none is given.
            return AddEntity(null, entityType);
        }

        /// <summary>
        /// Добавляет несколько сущностей.
        /// </summary>
        /// <param name="entityTypes">Типы сущностей.</param>
        public void AddEntities(params Type[] entityTypes)
        {
            // Entities that cannot be added (generic definitions, duplicate names) are skipped
            // silently, because the null result of AddEntity is ignored.
            foreach(var entityType in entityTypes)
                AddEntity(entityType);
        }
        
        /// <summary>
        /// Проверяет, помечен ли тип как сущность
        /// </summary>
        /// <param name="type">Проверяемый тип.</param>
        /// <returns>Признак типа.</returns>
        public bool IsTypeMarketAsEntity(Type type)
        {
            // Attributes are matched by short type name, not by type, so any class named
            // EntityAttribute counts, from any namespace or assembly. Inherited attributes are not
            // checked.
            var attrs=type.GetCustomAttributes(false);
            foreach (var attr in attrs)
            {
                if (attr.GetType().Name=="EntityAttribute")
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Добавляет все сущности, которые содержатся в сборке.
        /// </summary>
        /// <param name="assembly">Сборка с сущностями.</param>
        public void AddEntitiesFromAssembly(Assembly assembly)
        {
            AddEntitiesFromAssembly(assembly, type => IsTypeMarketAsEntity(type));
        }

        /// <summary>
        /// Добавляет все сущности, которые содержатся в сборке и успешно проходят фильтр.
        /// </summary>
        /// <param name="assembly">Сборка с сущностями.</param>
        /// <param name="filter">Фильтр типов.</param>
        public void AddEntitiesFromAssembly(Assembly assembly, Func<Type, bool> filter)
        {
            Guard.Null(() => assembly);

            // A null filter means every type in the assembly is added.
            if (filter == null)
                filter = type => true;

            // GetTypes throws ReflectionTypeLoadException if any type in the assembly cannot be
            // loaded, and then no type from it is added.
            foreach (var type in assembly.GetTypes())
            {
                if (filter(type))
                    AddEntity(type);
            }
        }
        #endregion

        #region Ineternal
        /// <summary>
        /// Добавление сущности с заданным именем и типом.
        /// </summary>
        /// <param name="entityName">Имя сущности.</param>
        /// <param name="entityType">Тип сущности.</param>
        /// <returns>Описание новой сущности. Null, если сущность не была добавлена, например из-за дубликации имен.</returns>
        public EntityMapping AddEntity(string entityName, Type entityType)
        {
            var entity = CreateEntity(entityName, entityType);
            // The first entity added under a given name wins; a later one with the same name gets
            // null and is not added.
            if (entity == null || _entitiesByName.ContainsKey(entity.EntityName))
                return null;

            _entitiesByName.Add(entity.EntityName, entity);
            
            // Several mappings can share one CLR type under different names, so the by-type index
            // keeps a list for each type.
            var entities = _entitiesByType.FindOrAdd(entity.EntityType, () => new List<EntityMapping>());
            entities.Add(entity);
            return entity;
        }
        /// <summary>
        ///   Удаляет сущность по заданному имени.
        /// </summary>
        /// <param name = "entityName">Имя сущности.</param>
        /// <returns>Признак успеха удаления сущности. Если удалять нечего, то метод вернет false.</returns>
        public bool RemoveEntity(string entityName)
        {
            // Only the by-name entry is removed; the by-type list still holds the mapping.
            return _entitiesByName.Remove(entityName);
        }
        /// <summary>
        ///   Получает описание сущности по заданному имени.
        /// </summary>
        /// <param name = "entityName">Имя сущности.</param>
        /// <returns>Описание найденной сущности или null, если сущности с заданным именем не существует.</returns>
        public EntityMapping GetEntity(string entityName)
        {
            if (entityName == null)
                return null;

            return _entitiesByName.FindOrDefault(entityName);
        }
        /// <summary>
        ///   Получает описания сущностей по заданному типу.
        /// </summary>
        /// <param name = "entityType">Тип сущностей.</param>
        /// <returns>Список найденных сущностей.</returns>
        public IEnumerable<EntityMapping> GetEntities(Type entityType)
        {
            Guard.Null(() => entityType);

            // Matches the exact type only, not subtypes, and goes through the by-name table, so
            // removed entities are not returned.
            foreach (var x in _entitiesByName.Values)
            {
                if (x.EntityType == entityType)
                    yield return x;
            }
        }
        /// <summary>
        ///   Создает описание сущности.
        /// </summary>
        /// <param name = "entityName">Имя сущности.</param>
        /// <param name = "entityType">Тип сущности.</param>
        /// <returns>Описание созданной сущности. Если невозможно создать описание, метод вернет null.</returns>
        /// <remarks>
        ///   Типичные причины невозможности создать бизнес-обертку, не позволяющие это сделать:
        ///   - тип содержит параметры типа;
        /// </remarks>
        public EntityMapping CreateEntity(string entityName, Type entityType)
        {
            // В качестве сущностей нельзя использовать типы, содержащие параметры
            if (entityType.ContainsGenericParameters)
            {
                // Open generic types cannot be instantiated, so they are refused rather than
                // mapped.
                return null;
            }

            return new EntityMapping(entityName, entityType, Owner);
        }
        #endregion

        #region Fields
        private readonly IDictionary<string, EntityMapping> _entitiesByName = new Dictionary<string, EntityMapping>();
        private readonly IDictionary<Type, List<EntityMapping>> _entitiesByType = new Dictionary<Type, List<EntityMapping>>();
        #endregion
    }
}
