using System;
using System.Collections.Generic;
using System.ComponentModel;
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
        }

        [Fact]
        public void RefusesSealedBase()
        {
            var gen = Type<IProxyGenerator>.GetInstance();
            var e = Assert.ThrowsAny<Exception>(() => gen.GetProxyType(new ProxyConfiguration(typeof(SealedPerson), null)));
            Assert.Contains("Implementation type must be inheritable.", e.ToString());
        }
    }
}
