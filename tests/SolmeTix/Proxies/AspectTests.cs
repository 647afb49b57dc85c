using System;
using System.ComponentModel;
using System.Collections.Generic;
using SolmeTix;
using SolmeTix.Actions;
using SolmeTix.Actions.CustomActions;
using SolmeTix.Actions.PropertyAccess;
using SolmeTix.Aspects;
using SolmeTix.Proxy;
using SolmeTix.Proxy.Configuration;
using SolmeTix.Utils;
using Xunit;

namespace Tests.SolmeTix.Proxies
{
    public interface IWidget { string Title { get; set; } }
    public abstract class WidgetBase { public virtual string Kind() { return "base"; } }

    [Entity] public interface IOrder { int Qty { get; set; } }

    [Entity] public interface ILine { int Qty { get; set; } }

    [Entity] public interface IContact : INotifyPropertyChanged { string Mail { get; set; } }

    /// <summary>Exported through IActionTuner; the tuner wrapper hands it the proxy's Qty action seen as ILine.</summary>
    public class LineQtyTuner : SetPropertyActionTuner<ILine, int>
    {
        public static readonly List<string> Seen = new List<string>();
        protected override void Tune(ISetPropertyAction<ILine, int> action, IActionManager actionManager)
        {
            action.AddInterceptor((a, inner) => { Seen.Add("set " + a.Value); return inner(a); }, 0);
        }
    }

    public interface IMeter { int Twice(int k); }
    public abstract class MeterBase : IMeter { public virtual int Twice(int k) { return 2 * k; } }

    /// <summary>Exported interceptors for the proxied class and its interface; both see the proxy's calls.</summary>
    public class MeterInterceptor : MethodCallInterceptor<IMeter, int, int>
    {
        protected override int Intercept(IMeter instance, int k) { return Invoke(k + 1); }
    }

    public class MeterBaseInterceptor : MethodCallInterceptor<MeterBase, int, int>
    {
        protected override int Intercept(MeterBase instance, int k) { return Invoke() * 10; }
    }

    public interface IAspected { string Name { get; set; } }
    public interface IPaired { }

    public interface IOwnerOf { object OwnerOf(); }
    public class OwnerAspect<T> : Aspect<T>, IOwnerOf
    {
        public OwnerAspect(T owner) : base(owner) { }
        public object OwnerOf() { return Owner; }
    }

    public interface ICounted { int Bump(); }
    public class CountAspect<T> : SimpleAspect<T>, ICounted
    {
        int _n;
        public int Bump() { return ++_n; }
    }

    public interface IShared { int Shared(); }
    public class SharedAspect<T> : SimpleStaticAspect<T>, IShared
    {
        int _n;
        public int Shared() { return ++_n; }
    }

    public interface ICaller { object Caller(); }
    public class CallerAspect<T> : StaticAspect<T>, ICaller
    {
        public object Caller() { return Owner; }
    }

    public class PairAspect<T, U> : Aspect<T>, ICaller
    {
        public PairAspect(T owner) : base(owner) { }
        public object Caller() { return null; }
    }

    public class WidgetProxy : FluentProxy<IWidget>
    {
        protected override void Apply(IProxyTypeBuilder b) { b.BaseType<WidgetBase>().AddAspect(typeof(OwnerAspect<>)); }
    }

    public class AspectedProxy : FluentProxy<IAspected>
    {
        protected override void Apply(IProxyTypeBuilder b)
        {
            b.AddAspect(typeof(OwnerAspect<>)).AddAspect(typeof(CountAspect<>)).AddAspect(typeof(SharedAspect<>)).AddAspect(typeof(CallerAspect<>));
        }
    }

    public class PairedProxy : FluentProxy<IPaired>
    {
        protected override void Apply(IProxyTypeBuilder b) { b.AddAspect(typeof(PairAspect<,>)); }
    }

    [Collection(SolmeTixCollection.Name)]
    public class AspectTests
    {
        [Fact]
        public void FluentProxyChoosesBaseTypeAndAddsAspect()
        {
            var w = Type<IWidget>.Create.New(x => x.Title = "t");
            Assert.Equal("t", w.Title);
            Assert.Equal("base", ((WidgetBase)(object)w).Kind());
            Assert.Same(w, ((IOwnerOf)w).OwnerOf());
        }

        [Fact]
        public void EntityProxiesNotifyAndEveryProxyIsIProxy()
        {
            var o = Type<IOrder>.Create.New();
            Assert.IsAssignableFrom<INotifyPropertyChanged>(o);
            Assert.IsAssignableFrom<INotifyPropertyChanging>(o);
            Assert.Equal(typeof(IOrder), ((IProxy)o).GetBaseType());
            var w = Type<IWidget>.Create.New();
            Assert.False(w is INotifyPropertyChanged);
            Assert.Equal(typeof(IWidget), ((IProxy)w).GetBaseType());
        }

        [Fact]
        public void AspectsMixTheirInterfacesIntoTheProxy()
        {
            var a = Type<IAspected>.Create.New();
            var b = Type<IAspected>.Create.New();
            Assert.Same(a, ((IOwnerOf)a).OwnerOf());
            Assert.Equal(1, ((ICounted)a).Bump());
            Assert.Equal(1, ((ICounted)b).Bump());
            Assert.Equal(1, ((IShared)a).Shared());
            Assert.Equal(2, ((IShared)b).Shared());
            Assert.Same(b, ((ICaller)b).Caller());
        }

        [Fact]
        public void PropertySetGoesThroughActionsAndNotifies()
        {
            var l = Type<ILine>.Create.New();
            ((INotifyPropertyChanged)l).PropertyChanged += (s, e) => LineQtyTuner.Seen.Add("changed " + e.PropertyName);
            l.Qty = 5;
            Assert.Equal(5, l.Qty);
            Assert.Equal(new[] { "set 5", "changed Qty" }, LineQtyTuner.Seen);
        }

        [Fact]
        public void MethodCallGoesThroughActions()
        {
            var m = Type<MeterBase>.Create.New();
            Assert.Equal(80, m.Twice(3));
            Assert.Equal(100, ActionManager.GetAction<IMethodCallAction<IMeter, int, int>>("Twice").Execute(new Pair<IMeter, int>(m, 4)));
            Assert.Equal(120, ActionManager.GetAction<IMethodCallAction<MeterBase, int, int>>("Twice").Execute(new Pair<MeterBase, int>(m, 5)));
        }

        [Fact]
        public void EntityInterfaceDeclaringNotificationIsNotified()
        {
            var c = Type<IContact>.Create.New();
            string changed = null;
            c.PropertyChanged += (s, e) => changed = e.PropertyName;
            c.Mail = "m";
            Assert.Equal("Mail", changed);
        }

        [Fact]
        public void RefusesAspectWithTwoOpenTypeParameters()
        {
            var gen = Type<IProxyGenerator>.GetInstance();
            // ProxyConfigParam.AddAspect closes the aspect over the proxied type, so MakeGenericType
            // refuses it before AspectEmitter's "Too many generic arguments" check is reached.
            Assert.Throws<ArgumentException>(() => gen.GetProxyType(new ProxyConfiguration(typeof(IPaired), null)));
        }
    }
}
