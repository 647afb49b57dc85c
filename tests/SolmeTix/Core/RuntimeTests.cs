using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SolmeTix;
using SolmeTix.Events;
using SolmeTix.Modularity;
using SolmeTix.Utils;
using Xunit;

namespace Tests.SolmeTix.Core
{
    public static class CoreModules { public static readonly List<string> Log = new List<string>(); }
    [Module("Core.M1"), ModuleDependency("Core.M2")] public class CoreM1 : IModule { public void Initialize() { CoreModules.Log.Add("M1"); } }
    [Module("Core.M2")] public class CoreM2 : IModule { public void Initialize() { CoreModules.Log.Add("M2"); } }
    [Module("Core.M3", OnDemand = true)] public class CoreM3 : IModule { public void Initialize() { CoreModules.Log.Add("M3"); } }
    [Module("Core.C1", OnDemand = true), ModuleDependency("Core.C2")] public class CoreC1 : IModule { public void Initialize() { CoreModules.Log.Add("C1"); } }
    [Module("Core.C2", OnDemand = true), ModuleDependency("Core.C1")] public class CoreC2 : IModule { public void Initialize() { CoreModules.Log.Add("C2"); } }
    [Module("Core.U", OnDemand = true), ModuleDependency("Core.Missing")] public class CoreU : IModule { public void Initialize() { CoreModules.Log.Add("U"); } }

    public class CoreCounter
    {
        public static int StaticCount;
        public int Count;
        public void Increment() { Count++; }
        public static void IncrementStatic() { StaticCount++; }
    }

    public class CoreItem : IDependencyOrdered
    {
        public CoreItem(string name, params string[] after) { Name = name; RunsAfter = after; }
        public string Name { get; private set; }
        public IEnumerable<string> RunsBefore { get { return new string[0]; } }
        public IEnumerable<string> RunsAfter { get; private set; }
    }
    public class CorePlain { }
    public class CorePrio : IPriorityOrdered { public int Priority { get; set; } }
    public class CorePrioItem : CoreItem, IPriorityOrdered
    {
        public CorePrioItem(int priority, string name, params string[] after) : base(name, after) { Priority = priority; }
        public int Priority { get; set; }
    }

    [Collection(SolmeTixCollection.Name)]
    public class RuntimeTests
    {
        [Fact]
        public void ModulesLoadInDependencyOrderAndOnDemand()
        {
            Assert.Equal(new[] { "M2", "M1" }, CoreModules.Log.Take(2));
            Assert.DoesNotContain("M3", CoreModules.Log);
            Type<IModuleLoader>.GetInstance().LoadModule("Core.M3");
            Assert.Contains("M3", CoreModules.Log);
        }

        [Theory]
        [InlineData("Core.C1", typeof(CyclicDependencyFoundException))]
        [InlineData("Core.U", typeof(ArgumentException))]
        public void BadModuleGraphIsRefusedBeforeInitialising(string name, Type exception)
        {
            Assert.Throws(exception, () => Type<IModuleLoader>.GetInstance().LoadModule(name));
            Assert.Empty(CoreModules.Log.Intersect(new[] { "C1", "C2", "U" }));
        }

        [Fact]
        public void ContextValueIsSeenOnItsThreadOnly()
        {
            Context.Current.AddOrReplace("core.k", 1);
            var other = -1;
            var thread = new Thread(() => other = Context.Current.FindOrDefault("core.k", 0));
            thread.Start();
            thread.Join();
            Assert.Equal(1, Context.Current.FindOrDefault("core.k", 0));
            Assert.Equal(0, other);
            Assert.True(Context.Current.Remove("core.k"));
            Assert.Throws<ArgumentNullException>(() => Context.SetProvider(null));
        }

        [Fact]
        public void EventsPublishToSubscribers()
        {
            var n = 0;
            var e = new Event();
            e.Subscribe(() => n++, true);
            e.Subscribe(() => n += 10, ThreadOption.PublisherThread, true, () => false);
            var done = new ManualResetEvent(false);
            e.Subscribe(() => done.Set(), ThreadOption.BackgroundThread, true);
            e.Publish();
            Assert.Equal(1, n);
            Assert.True(done.WaitOne(30000));
            var payload = 0;
            var typed = new Event<int>();
            typed.Subscribe(x => payload = x, true);
            typed.Publish(5);
            Assert.Equal(5, payload);
        }

        [Fact]
        public void WeakSubscriberIsCalledAfterGcWhileItsTargetLives()
        {
            var counter = new CoreCounter();
            var statics = CoreCounter.StaticCount;
            var e = new Event();
            e.Subscribe(counter.Increment);
            e.Subscribe(CoreCounter.IncrementStatic);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            e.Publish();
            Assert.Equal(1, counter.Count);
            Assert.Equal(statics + 1, CoreCounter.StaticCount);
        }

        [Fact]
        public void UnknownThreadOptionRunsOnPublisherThread()
        {
            var thread = 0;
            var e = new Event();
            e.Subscribe(() => thread = Thread.CurrentThread.ManagedThreadId, (ThreadOption)99, true);
            e.Publish();
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread);
        }

        [Fact]
        public void ItemsAreOrderedByDependencies()
        {
            var items = new[] { new CoreItem("x", "y"), new CoreItem("y"), new CoreItem("z", "x") };
            Assert.Equal(new[] { "y", "x", "z" }, items.SolveDependencies(i => i.Name).Select(i => i.Name));
            var prio = new[] { new CorePrio { Priority = 5 }, new CorePrio { Priority = -1 } };
            Assert.Equal(new[] { -1, 5 }, prio.SolveDependencies().Select(p => p.Priority));
            var groups = new[] { new CorePrioItem(0, "a"), new CorePrioItem(0, "b"), new CorePrioItem(5, "c") };
            Assert.Equal("c", groups.SolveDependencies(i => i.Name).Last().Name);
        }

        [Fact]
        public void ItemsOfOneNameAreAllKept()
        {
            var items = new object[] { new CorePlain(), new CoreItem("a"), new CorePlain() };
            Assert.Equal(3, items.SolveDependencies().Count());
        }

        [Fact]
        public void EqualPrioritiesKeepTheirOrder()
        {
            var items = Enumerable.Range(0, 20).Select(i => new CorePrio()).ToArray();
            Assert.Equal(items, items.SolveDependencies());
        }

        [Fact]
        public void DependencyOnMissingItemThrows()
        {
            var items = new[] { new CoreItem("x", "nothing") };
            var ex = Assert.Throws<Exception>(() => items.SolveDependencies(i => i.Name).ToArray());
            Assert.Equal("Обнаружена зависимость от несуществующего объекта.", ex.Message);
        }

        [Fact]
        public void CycleAmongPrioritizedItemsThrows()
        {
            var items = new[] { new CorePrioItem(0, "a"), new CorePrioItem(0, "b", "m", "c"), new CorePrioItem(0, "c", "b"), new CorePrioItem(5, "m") };
            var ex = Assert.Throws<Exception>(() => items.SolveDependencies(i => i.Name).ToArray());
            Assert.Equal("Обнаружена циклическая зависимость.", ex.Message);
        }
    }
}
