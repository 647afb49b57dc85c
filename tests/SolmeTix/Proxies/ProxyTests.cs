using System;
using System.Collections.Generic;
using System.ComponentModel;
using SolmeTix;
using SolmeTix.Proxy;
using SolmeTix.Proxy.Configuration;
using Xunit;

namespace Tests.SolmeTix.Proxies
{
    public interface IPerson
    {
        string Name { get; set; }
        [DefaultValue(7)] int Level { get; set; }
    }

    public interface IShape { int Sides { get; set; } string Describe(); }

    public abstract class Shape : IShape
    {
        public abstract int Sides { get; set; }
        public virtual string Describe() { return "sides " + Sides; }
    }

    public sealed class SealedPerson { }

    public interface IBag { string this[string key] { get; set; } [Calculated] long Total { get; } [Calculated] double Ratio { get; } [Calculated] int? Maybe { get; } }

    public interface ISheet { string this[int i] { get; set; } }
    public abstract class Sheet : ISheet { public abstract string this[int i] { get; set; } }

    [Entity] public abstract class Client { public abstract string Name { get; set; } }

    public interface ICounter { int Count { get; set; } }

    public abstract class Counter : ICounter
    {
        protected Counter() { }
        protected Counter(IDictionary<string, object> values) { Start = (int)values["Start"]; }
        public int Start;
        public abstract int Count { get; set; }
        public virtual int Next(int by) { return Start + by; }
    }

    public abstract class Wide { public virtual void Four(int a, int b, int c, int d) { } }

    public interface ILabelled { string Label { get; set; } }
    public abstract class Labelled : ILabelled { string ILabelled.Label { get; set; } }

    public interface IGreeter { string Greet(); }
    public abstract class Greeter : IGreeter { string IGreeter.Greet() { return "hi"; } }

    public interface ISink { string Value { set; } }
    public abstract class Sink : ISink { public string Got; public virtual string Value { set { Got = value; } } }

    [Collection(SolmeTixCollection.Name)]
    public class ProxyTests
    {
        [Fact]
        public void CreatesInterfaceAndAbstractClassProxies()
        {
            var p = Type<IPerson>.Create.New(x => x.Name = "a");
            Assert.Equal("a", p.Name);
            Assert.Equal(7, p.Level);
            var q = Type<IPerson>.Create.New(new Dictionary<string, object> { { "Name", "b" }, { "Level", 3 } });
            Assert.Equal("b", q.Name);
            Assert.Equal(3, q.Level);
            var gen = Type<IProxyGenerator>.GetInstance();
            Assert.Same(p.GetType(), gen.GetProxyType(new ProxyConfiguration(typeof(IPerson), null)));

            var s = Type<Shape>.Create.New(x => x.Sides = 4);
            Assert.Equal("sides 4", s.Describe());
            Assert.Equal("c", Type<Client>.Create.New(x => x.Name = "c").Name);
        }

        [Fact]
        public void ImplementsIndexersAndCalculatedProperties()
        {
            var b = Type<IBag>.Create.New();
            Assert.Equal(0L, b.Total);
            Assert.Equal(0.0, b.Ratio);
            Assert.Null(b.Maybe);
            Assert.Throws<NotImplementedException>(() => b["k"]);
            Assert.Throws<NotImplementedException>(() => Type<Sheet>.Create.New()[0]);
        }

        [Fact]
        public void ForwardsToBaseMembersAndCopiesConstructors()
        {
            var c = Type<Counter>.Create.New(new Dictionary<string, object> { { "Start", 2 }, { "Count", 5 } });
            Assert.Equal(2, c.Start);
            Assert.Equal(5, c.Count);
            Assert.Equal(5, c.Next(3));
        }

        [Fact]
        public void ProxiesBaseWithExplicitOrWriteOnlyProperty()
        {
            ILabelled labelled = Type<Labelled>.Create.New();
            labelled.Label = "x";
            Assert.Equal("x", labelled.Label);
            var sink = Type<Sink>.Create.New();
            ((ISink)sink).Value = "v";
            Assert.Equal("v", sink.Got);
            // the proxy cannot call a private base method, so it has no implementation
            IGreeter greeter = Type<Greeter>.Create.New();
            Assert.Throws<NotImplementedException>(() => greeter.Greet());
        }

        [Fact]
        public void RefusesSealedBaseAndWideMethods()
        {
            var gen = Type<IProxyGenerator>.GetInstance();
            var e = Assert.ThrowsAny<Exception>(() => gen.GetProxyType(new ProxyConfiguration(typeof(SealedPerson), null)));
            Assert.Contains("Implementation type must be inheritable.", e.ToString());
            Assert.Throws<NotSupportedException>(() => gen.GetProxyType(new ProxyConfiguration(typeof(Wide), null)));
        }
    }
}
