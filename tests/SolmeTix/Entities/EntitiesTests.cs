using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using global::SolmeTix;
using global::SolmeTix.Commands;
using global::SolmeTix.Entities;
using global::SolmeTix.Entities.Mappings;
using global::SolmeTix.Settings;
using Xunit;

namespace Tests.SolmeTix.Entities
{
    public class Customer { public int Id { get; set; } public string Name { get; set; } public DateTime Since { get; set; } }
    public class VipCustomer : Customer { public int Level { get; set; } }
    public class Person { public int Id { get; set; } public string Name { get; set; } }
    public class Employee : Person { }
    public class Doc { public Guid Uid { get; set; } }
    public class Tag { public int Id { get; set; } }
    public abstract class Animal { public int Id { get; set; } }
    public class Dog : Animal { }
    public interface IShape { int Id { get; set; } }
    public class Circle : IShape { public int Id { get; set; } }
    public class Order
    {
        public int Id { get; set; }
        public Customer Customer { get; set; }
        public IDictionary<string, int> Props { get; set; }
        [Association("OrderLines")] public List<Line> Lines { get; set; }
    }
    public class Line { public int Id { get; set; } [Association("OrderLines")] public Order Order { get; set; } }
    public class Note { public int Id { get; set; } public string Text { get; set; } }
    public class Country { public int Id { get; set; } public string Name { get; set; } }

    /// <summary>
    /// The application's mapping of the test types; it also gives SettingsModelMapper's "UserSettings" store its builder.
    /// </summary>
    public class EntitiesMapper : ModelMapper
    {
        public const string Mem = "Tests.Entities.Mem", Other = "Tests.Entities.Other", Simple = "Tests.Entities.Simple", Ext = "Tests.Entities.Ext";

        protected override void Map(ModelMappings mappings)
        {
            var mem = mappings.AddDataStore(Mem).Builder(new InMemoryDataStoreBuilder())
                .AddEntities(typeof(Customer), typeof(VipCustomer), typeof(Person), typeof(Employee), typeof(Doc), typeof(Tag), typeof(Animal), typeof(Dog),
                    typeof(IShape), typeof(Circle), typeof(Order), typeof(Line));
            mem.Entity<Tag>().Key(x => x.Id).ManualGenerated();
            mem.Entity<Animal>().Key(x => x.Id).ManualGenerated();
            mem.Entity<Customer>().GetProperty(x => x.Since).SetTypeConverter((c, v) => v.Ticks, (c, d) => new DateTime(d));
            mappings.AddDataStore(Other).Builder(new InMemoryDataStoreBuilder()).AddEntity<Tag>();
            mappings.AddDataStore(Simple).Builder(new SimpleDataStoreBuilder()).AddEntities(typeof(Note))
                .OnInitialize(s => { s.Repository<Note>().Add(new Note { Text = "seed" }); s.SubmitChanges(); });
            mappings.AddDataStore(Ext).Builder(m => new ExternalReadonlyDataStore(m, new Countries())).AddEntities(typeof(Country));
            // SettingsModelMapper adds "UserSettings" only when the application's ISettings is persistable.
            mappings.AddConvention<DataStoresPersistentModelParam>(x => { if (x.GetDataStore("UserSettings") == null) x.AddDataStore("UserSettings"); });
            mappings.GetDataStore("UserSettings").Builder(new InMemoryDataStoreBuilder()).AddEntities(typeof(IParameter));
        }
    }

    /// <summary>
    /// The application's provider behind the read-only external store.
    /// </summary>
    public class Countries : IRepositoryProvider
    {
        public bool IsSupportedEntityType(Type entityType) { return entityType == typeof(Country); }
        public IRepository<T> GetRepository<T>() { return (IRepository<T>)new Repo(); }

        class Repo : IRepository<Country>
        {
            public IQueryableEntities<Country> Items { get { return new QueryableEntities<Country>(new[] { new Country { Id = 1, Name = "RU" } }); } }
            public bool Add(Country entity) { return false; }
            public bool Remove(Country entity) { return false; }
            public void Clear() { }
            public Country FindById(object id) { return Items.FirstOrDefault(x => x.Id.Equals(id)); }
        }
    }

    [Collection(SolmeTixCollection.Name)]
    public class EntitiesTests
    {
        /// <summary>
        /// Empties the stores and gives this thread a new current session.
        /// </summary>
        public EntitiesTests()
        {
            foreach (var name in new[] { EntitiesMapper.Mem, EntitiesMapper.Other, EntitiesMapper.Simple })
            {
                var store = PersistentModel.GetDataStore(name);
                store.Clear();
                store.Create();
            }
            PersistentModel.CurrentSession = (ICrossDataStoreSession)PersistentModel.OpenSession();
        }

        static EntityMapping Map<T>() { return PersistentModel.GetDataStore(EntitiesMapper.Mem).Mapping.GetEntity(typeof(T)); }
        static void Submit() { PersistentModel.CurrentSession.SubmitChanges(); }

        [Fact]
        public void FluentMappingBuildsStoresKeysAndConverters()
        {
            Assert.Equal(KeyGenerationMode.Manual, Map<Tag>().GetParameter<KeyMemberEntityParam>().KeyGenerationMode);
            Assert.Equal(KeyGenerationMode.Auto, Map<Customer>().GetParameter<KeyMemberEntityParam>().KeyGenerationMode);
            Assert.Equal(typeof(long), Map<Customer>().GetMember("Since").StorageType);
            Assert.Equal("seed", Repository<Note>.Items.Single().Text);
        }

        [Fact]
        public void StoreAddedTwiceOrWithoutBuilderIsRefused()
        {
            var config = new PersistentModelConfig();
            var stores = config.GetParameter<DataStoresPersistentModelParam>();
            Assert.Equal("Datastore already exists. Datastore name is 'Tests.Entities.Mem'",
                Assert.Throws<Exception>(() => stores.AddDataStore(EntitiesMapper.Mem)).Message);
            stores.AddDataStore("Tests.Entities.NoBuilder");
            Assert.Equal("DataStore builder is not defined for data store 'Tests.Entities.NoBuilder'",
                Assert.Throws<Exception>(() => config.BuildPersistentModel().DataStores).Message);
        }

        [Fact]
        public void ConventionsFindBasesKeysAndMembers()
        {
            Assert.Equal(Map<Customer>(), Map<VipCustomer>().BaseEntity());
            Assert.Equal(Map<IShape>(), Map<Circle>().BaseEntity());
            Assert.Equal(new[] { "Level" }, Map<VipCustomer>().GetMembers().Select(x => x.MemberName));
            Assert.Equal("Uid", Map<Doc>().KeyMember().MemberName);
            Assert.True(Map<Animal>().GetParameter<InheritanceEntityParam>().IsAbstract);
            Assert.False(Map<Dog>().GetParameter<InheritanceEntityParam>().IsAbstract);
            var order = Map<Order>();
            Assert.Equal(Map<Customer>(), order.GetMember("Customer").GetParameter<ReferenceMemberParam>().ReferencedEntity);
            Assert.True(order.GetMember("Lines").GetParameter<CollectionMemberParam>().IsCollection);
            Assert.True(order.GetMember("Props").GetParameter<DictionaryMemberParam>().IsDictionary);
            Assert.Equal(Map<Line>().GetMember("Order"), order.GetMember("Lines").GetParameter<AssociationMemberParam>().AssociatedMember);
        }

        [Fact]
        public void PersistentModelGivesOneSessionPerContext()
        {
            Assert.Same(PersistentModel.Current, PersistentModel.Current);
            Assert.Equal(EntitiesMapper.Mem, PersistentModel.GetDataStore(EntitiesMapper.Mem).Name);
            var session = PersistentModel.CurrentSession;
            Assert.Same(session, PersistentModel.CurrentSession);
            ICrossDataStoreSession other = null;
            var thread = new Thread(() => other = PersistentModel.CurrentSession);
            thread.Start();
            thread.Join();
            Assert.NotNull(other);
            Assert.NotSame(session, other);
            Assert.NotSame(PersistentModel.OpenSession(), PersistentModel.OpenSession());
        }

        [Fact]
        public void InMemoryStoreAddsFindsAndRemovesOnSubmit()
        {
            var a = new Customer { Name = "a" };
            Assert.True(Repository<Customer>.Add(a));
            Assert.False(Repository<Customer>.Add(a));
            Assert.Equal(0, Repository<Customer>.Count);
            Submit();
            Assert.Same(a, Repository<Customer>.FindById(a.Id));
            Assert.True(Repository<Customer>.Remove(a));
            Submit();
            Assert.Equal(0, Repository<Customer>.Count);
        }

        [Fact]
        public void DerivedEntityJoinsItsBaseRepository()
        {
            // The only test adding these types, so a key generator per type would give both key 1.
            Repository<Person>.Add(new Person { Name = "a" });
            Repository<Employee>.Add(new Employee { Name = "e" });
            Submit();
            Assert.Equal(new[] { "a", "e" }, Repository<Person>.Items.Select(x => x.Name).OrderBy(x => x));
            Assert.Equal(1, Repository<Employee>.Count);
        }

        [Fact]
        public void PendingAddOrRemoveCanBeTakenBack()
        {
            var a = new Customer { Name = "a" };
            var b = new Customer { Name = "b" };
            Repository<Customer>.Add(b);
            Submit();
            Repository<Customer>.Add(a);
            Assert.True(Repository<Customer>.Remove(a));
            Repository<Customer>.Remove(b);
            Assert.True(Repository<Customer>.Add(b));
            Submit();
            Assert.Equal(new[] { b }, Repository<Customer>.Items);
        }

        [Fact]
        public void KeysAreGeneratedPerHierarchyOrKeptWhenManual()
        {
            var doc = new Doc();
            var tag = new Tag { Id = 7 };
            var dog = new Dog();
            Repository<Doc>.Add(doc);
            Repository<Tag>.Add(tag);
            Repository<Dog>.Add(dog);
            Submit();
            Assert.NotEqual(Guid.Empty, doc.Uid);
            Assert.Equal(7, tag.Id);
            Assert.Equal(0, dog.Id);
            Assert.Same(dog, Repository<Animal>.FindById(0));
            var first = new Customer();
            Repository<Customer>.Add(first);
            Submit();
            Repository<Customer>.Add(new Customer { Id = first.Id + 1 });
            Submit();
            var next = new Customer();
            Repository<Customer>.Add(next);
            Submit();
            Assert.Equal(first.Id + 2, next.Id);
            Assert.Equal(3, Repository<Customer>.Items.Count());
        }

        [Fact]
        public void SessionTransactionCommitsOrRollsBack()
        {
            var session = PersistentModel.OpenSession();
            using (var t = session.BeginTransaction())
            {
                session.Repository<Customer>().Add(new Customer());
                session.SubmitChanges();
                Assert.Equal(0, session.Repository<Customer>().Items.Count());
                t.Commit();
            }
            using (session.BeginTransaction())
                session.Repository<Customer>().Add(new Customer());
            session.SubmitChanges();
            Assert.Equal(1, session.Repository<Customer>().Items.Count());
            Assert.Throws<InvalidOperationException>(() => ((ITransactionable)session).CommitTransaction());

            // a submit that fails leaves the transaction to be rolled back
            var failing = new FailingSession();
            using (var t = failing.BeginTransaction())
                Assert.Throws<InvalidOperationException>(() => t.Commit());
            Assert.Equal(0, failing.Open);
        }

        /// <summary>
        /// A session whose submit fails; it counts its open transactions.
        /// </summary>
        class FailingSession : ISession, ITransactionable
        {
            public int Open;
            public void Attach(object entity) { }
            public void Detach(object entity) { }
            public void Refresh(object entity) { }
            public IRepository<ENTITY> Repository<ENTITY>() { return null; }
            public void SubmitChanges() { throw new InvalidOperationException("submit"); }
            public void Dispose() { }
            void ITransactionable.BeginTransaction() { Open++; }
            void ITransactionable.CommitTransaction() { Open--; }
            void ITransactionable.RollbackTransaction() { Open--; }
        }

        [Fact]
        public void RepositoryTakenBeforeOrByStoreNameJoinsTransaction()
        {
            var session = (ICrossDataStoreSession)PersistentModel.OpenSession();
            var customers = session.Repository<Customer>();
            using (session.BeginTransaction())
            {
                customers.Add(new Customer());
                session.Repository<Tag>(EntitiesMapper.Other).Add(new Tag());
                session.SubmitChanges();
            }
            Assert.Equal(0, customers.Items.Count());
            Assert.Equal(0, session.Repository<Tag>(EntitiesMapper.Other).Items.Count());
        }

        [Fact]
        public void InnerTransactionEndsOnlyItsOwnWork()
        {
            foreach (var session in new[] { PersistentModel.OpenSession(), PersistentModel.GetDataStore(EntitiesMapper.Mem).OpenSession() })
            {
                var count = Repository<Customer>.Count;
                session.Repository<Customer>().Add(new Customer { Name = "Before" });
                using (var outer = session.BeginTransaction())
                {
                    session.Repository<Customer>().Add(new Customer { Name = "Outer" });
                    using (session.BeginTransaction())
                        session.Repository<Customer>().Add(new Customer { Name = "Inner" });
                    using (var inner = session.BeginTransaction())
                    {
                        session.Repository<Customer>().Add(new Customer { Name = "Kept" });
                        inner.Commit();
                    }
                    Assert.Equal(count, Repository<Customer>.Count);
                    outer.Commit();
                }
            }
            Assert.Equal(new[] { "Before", "Before", "Kept", "Kept", "Outer", "Outer" }, Repository<Customer>.Items.Select(x => x.Name).OrderBy(x => x));
        }

        [Fact]
        public void UnitOfWorkSubmitsNestedWorkAndUndoes()
        {
            var a = new Customer { Name = "a" };
            using (var u = UnitOfWork.Start())
            {
                Repository<Customer>.Add(a);
                using (var inner = UnitOfWork.Start())
                {
                    Repository<Customer>.Add(new Customer { Name = "b" });
                    inner.SubmitChanges();
                }
                u.SubmitChanges();
            }
            using (UnitOfWork.Start())
                Repository<Customer>.Add(new Customer { Name = "c" });
            Submit();
            Assert.Equal(new[] { "a", "b" }, Repository<Customer>.Items.Select(x => x.Name).OrderBy(x => x));
            CommandManager.Undo();
            Submit();
            Assert.Equal(0, Repository<Customer>.Count);
        }

        [Fact]
        public void UndoGoesToTheRepositoryOfTheCommand()
        {
            var session = PersistentModel.OpenSession();
            session.Repository<Customer>().Add(new Customer());
            CommandManager.Undo();
            session.SubmitChanges();
            Assert.Equal(0, session.Repository<Customer>().Items.Count());
        }

        [Fact]
        public void SessionRoutesByTypeAndStoreName()
        {
            var session = PersistentModel.CurrentSession;
            session.Repository<Tag>(EntitiesMapper.Other).Add(new Tag());
            Submit();
            Assert.Equal(1, session.Repository<Tag>(EntitiesMapper.Other).Items.Count());
            Assert.Equal(0, Repository<Tag>.Count);
            Assert.Equal("Unknown persistent type System.Version",
                Assert.Throws<Exception>(() => session.Repository<Version>()).Message);
        }

        [Fact]
        public void SimpleStoreSubmitsAtOnceAndExternalStoreReads()
        {
            Repository<Note>.Add(new Note { Text = "n" });
            Assert.Equal(2, Repository<Note>.Count);
            Assert.Equal("RU", Repository<Country>.FindById(1).Name);
        }

        [Fact]
        public void QueriesAndMemberAccessorsReadEntities()
        {
            Repository<Customer>.Add(new Customer { Name = "a" }, new Customer { Name = "bb" });
            Submit();
            var name = Map<Customer>().GetMember("Name").Accessor();
            Assert.Equal(new[] { "bb" }, Repository<Customer>.Items.Where(x => x.Name.Length > 1).Select(x => (string)name.GetValue(x)));
        }
    }
}
