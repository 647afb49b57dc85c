using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using SolmeTix;
using SolmeTix.Actions;
using SolmeTix.Actions.Collections;
using SolmeTix.Actions.CustomActions;
using SolmeTix.Actions.PropertyAccess;
using SolmeTix.Aspects;
using SolmeTix.Utils;
using Xunit;

namespace Tests.SolmeTix.Actions
{
    public interface IShape
    {
        int Size { get; set; }
        IList<string> Marks { get; set; }
    }

    /// <summary>
    /// Method actions are made as the proxies make them: one aspect per method over a delegate
    /// to the method that does the work.
    /// </summary>
    public class Shape : IShape
    {
        static readonly Property<Shape, int> SizeProperty = new Property<Shape, int>(o => o.size, (o, v) => o.size = v, "Size");
        int size = 2;
        public int Size { get { return SizeProperty.GetValue(this); } set { SizeProperty.SetValue(this, value); } }
        static readonly Property<Shape, IList<string>> MarksProperty = new Property<Shape, IList<string>>(o => o.marks, (o, v) => o.marks = v, "Marks");
        IList<string> marks;
        public IList<string> Marks { get { return MarksProperty.GetValue(this); } set { MarksProperty.SetValue(this, value); } }
        public readonly List<string> Calls = new List<string>();

        static D Of<D>(string name) where D : class { return (D)(object)Delegate.CreateDelegate(typeof(D), typeof(Shape).GetMethod(name)); }
        static D Of<D>(string name, params Type[] types) where D : class { return (D)(object)Delegate.CreateDelegate(typeof(D), typeof(Shape).GetMethod(name, types)); }
        public static readonly FuncMethod<Shape, string> Name = new FuncMethod<Shape, string>(Of<Func<Shape, string>>("ToString"), "ToString");
        public static readonly FuncMethod<Shape, int, int> Scale1 = new FuncMethod<Shape, int, int>(Of<Func<Shape, int, int>>("Scale"), null);
        public static readonly FuncMethod<Shape, int, int, int> Sum2 = new FuncMethod<Shape, int, int, int>(Of<Func<Shape, int, int, int>>("Sum"), null);
        public static readonly FuncMethod<Shape, int, int, int, int> Sum3 = new FuncMethod<Shape, int, int, int, int>(Of<Func<Shape, int, int, int, int>>("Add3"), null);
        public static readonly ActionMethod<Shape> Touch0 = new ActionMethod<Shape>(Of<Action<Shape>>("Touch"), null);
        public static readonly ActionMethod<Shape, string> Log1 = new ActionMethod<Shape, string>(Of<Action<Shape, string>>("Log"), null);
        public static readonly ActionMethod<Shape, string, int> Log2 = new ActionMethod<Shape, string, int>(Of<Action<Shape, string, int>>("Note2"), null);
        public static readonly ActionMethod<Shape, string, int, int> Log3 = new ActionMethod<Shape, string, int, int>(Of<Action<Shape, string, int, int>>("Note3"), null);

        public static readonly FuncMethod<Shape, int> Grow0 = new FuncMethod<Shape, int>(Of<Func<Shape, int>>("Grow", Type.EmptyTypes), null);
        public static readonly FuncMethod<Shape, int, int> Grow1 = new FuncMethod<Shape, int, int>(Of<Func<Shape, int, int>>("Grow", typeof(int)), null);
        public static readonly ActionMethod<Shape> Mark0 = new ActionMethod<Shape>(Of<Action<Shape>>("Mark", Type.EmptyTypes), null);
        public static readonly ActionMethod<Shape, string> Mark1 = new ActionMethod<Shape, string>(Of<Action<Shape, string>>("Mark", typeof(string)), null);

        public override string ToString() { return "shape"; }
        public int Grow() { return size; }
        public int Grow(int k) { return size + k; }
        public void Mark() { Calls.Add("mark"); }
        public void Mark(string s) { Calls.Add("mark " + s); }
        public int Scale(int k) { return size * k; }
        public int Sum(int a, int b) { return a + b; }
        public int Add3(int a, int b, int c) { return a + b + c; }
        public void Touch() { Calls.Add("touch"); }
        public void Log(string s) { Calls.Add(s); }
        public void Note2(string s, int a) { Calls.Add(s + a); }
        public void Note3(string s, int a, int b) { Calls.Add(s + a + b); }
    }

    public class Square : Shape { }

    /// <summary>
    /// Per-instance interceptors act on types the application names; this one names Shape only.
    /// </summary>
    [Export(typeof(ISupportObjectActionsResolver))]
    public class ShapeActionsResolver : ISupportObjectActionsResolver
    {
        public bool IsSupportObjectActions(Type type) { return type == typeof(Shape); }
    }

    public class ShapeNameInterceptor : ToStringInterceptor<Shape>
    {
        protected override string Intercept(Shape instance) { return "[" + Invoke() + "]"; }
    }

    /// <summary>
    /// Exported tuners aimed at IShape members; they reach Shape's actions through TunerWrapper.
    /// </summary>
    public class ShapeSizeTuner : SetPropertyActionTuner<IShape, int>
    {
        protected override void Tune(ISetPropertyAction<IShape, int> action, IActionManager actionManager)
        {
            action.AddInterceptor((x, inner) => inner(new SetPropertyActionArgs<IShape, int>(x.Owner, Math.Abs(x.Value))), 0);
        }
    }

    public class ShapeMarksTuner : AddItemActionTuner<IShape, string>
    {
        protected override void Tune(IAddCollectionItemAction<IShape, string> action, IActionManager actionManager)
        {
            action.AddInterceptor((x, inner) => inner(new ChangeCollectionActionArgs<IShape, string>(x.Collection, x.Index, x.Item.ToUpper())), 0);
        }
    }

    public interface IRuler { int Measure(int k); }
    public abstract class RulerBase : IRuler { public abstract int Measure(int k); }

    public class Ruler : RulerBase
    {
        public static readonly FuncMethod<Ruler, int, int> Measure1 = new FuncMethod<Ruler, int, int>((Func<Ruler, int, int>)Delegate.CreateDelegate(typeof(Func<Ruler, int, int>), typeof(Ruler).GetMethod("Measure")), null);
        public override int Measure(int k) { return k * 10; }
    }

    public interface IGauge { int Level { get; set; } }

    public class Gauge : IGauge
    {
        static readonly Property<Gauge, int> LevelProperty = new Property<Gauge, int>(o => o.level, (o, v) => o.level = v, "Level");
        int level;
        public int Level { get { return LevelProperty.GetValue(this); } set { LevelProperty.SetValue(this, value); } }
        public Gauge Source;
    }

    /// <summary>
    /// Reads a gauge's level from its source gauge, if it has one.
    /// </summary>
    public class GaugeSourceTuner : GetPropertyActionTuner<IGauge, int>
    {
        protected override void Tune(IGetPropertyAction<IGauge, int> action, IActionManager actionManager)
        {
            action.AddInterceptor((x, inner) => inner(((Gauge)x).Source ?? x), 0);
        }
    }

    [Collection(SolmeTixCollection.Name)]
    public class MethodActionTests
    {
        [Fact]
        public void MethodAspectsOfEveryArityRunThroughActions()
        {
            var s = new Shape();
            Assert.Equal("[shape]", Shape.Name.Invoke(s));
            Assert.Equal(6, Shape.Scale1.Invoke(s, 3));
            Assert.Equal(3, Shape.Sum2.Invoke(s, 1, 2));
            Assert.Equal(6, Shape.Sum3.Invoke(s, 1, 2, 3));
            Shape.Touch0.Invoke(s);
            Shape.Log1.Invoke(s, "a");
            Shape.Log2.Invoke(s, "b", 1);
            Shape.Log3.Invoke(s, "c", 1, 2);
            Assert.Equal(new[] { "touch", "a", "b1", "c12" }, s.Calls);
            Assert.Same(ActionManager.GetAction<IMethodCallAction<Shape, int, int>>("Scale"), TypeActions<Shape>.MethodCall((Shape x, int k) => x.Scale(k)));
        }

        [Fact]
        public void ObjectActionsWrapOneInstanceOnly()
        {
            Shape s = new Shape(), other = new Shape();
            var size = ObjectActions.For(s).Property(x => x.Size);
            size.WrapGetter(inner => inner() + 1, "p1");
            size.WrapSetter((v, inner) => inner(v * 10), "p2");
            ObjectActions.For(s).MethodCall((Shape x, int k) => x.Scale(k)).Wrap((k, inner) => inner(k) + 100, "m1");
            s.Size = 3;
            other.Size = 3;
            Assert.Equal(31, s.Size);
            Assert.Equal(3, other.Size);
            Assert.Equal(160, Shape.Scale1.Invoke(s, 2));
            Assert.Equal(6, Shape.Scale1.Invoke(other, 2));
            size.RemoveGetInterceptor("p1");
            size.RemoveGetInterceptor("unknown");
            Assert.Equal(30, s.Size);

            // overloads without and with an argument keep their own interceptors
            ObjectActions.For(s).MethodCall(x => x.Grow()).Wrap(inner => inner() + 100, "g0");
            ObjectActions.For(s).MethodCall((Shape x, int k) => x.Grow(k)).Wrap((k, inner) => inner(k) * 10, "g1");
            ObjectActions.For(s).MethodCall(x => x.Mark()).Wrap(inner => { }, "m0");
            Assert.Equal(130, Shape.Grow0.Invoke(s));
            Assert.Equal(320, Shape.Grow1.Invoke(s, 2));
            Shape.Mark0.Invoke(s);
            Shape.Mark1.Invoke(s, "a");
            Assert.Equal(new[] { "mark a" }, s.Calls);
        }

        [Fact]
        public void ActionsForBaseOrChildTypeRunTheDeclaringTypesAction()
        {
            var sq = new Square();
            Assert.True(ActionManager.GetAction<ISetPropertyAction<IShape, int>>("Size").Execute(new SetPropertyActionArgs<IShape, int>(sq, 4)));
            Assert.Equal(4, ActionManager.GetAction<IGetPropertyAction<IShape, int>>("Size").Execute(sq));
            Assert.Equal(8, ActionManager.GetAction<IMethodCallAction<Square, int, int>>("Scale").Execute(new Pair<Square, int>(sq, 2)));
            Assert.Equal(3, ActionManager.GetAction<IMethodCallAction<Square, int, int, int>>("Sum").Execute(new Triple<Square, int, int>(sq, 1, 2)));
            sq.Marks.Add("M");
            Assert.True(ActionManager.GetAction<IRemoveCollectionItemAction<Square, string>>("Marks").Execute(new ChangeCollectionActionArgs<Square, string>((IAggregatedCollection<string>)sq.Marks, -1, "M")));
            Assert.Empty(sq.Marks);
            Assert.Equal(6, ActionManager.GetAction<IMethodCallAction<Square, int, int, int, int>>("Add3").Execute(new Quad<Square, int, int, int>(sq, 1, 2, 3)));
        }

        [Fact]
        public void ExportedTunersForInterfaceReachConcreteActions()
        {
            var s = new Square();
            s.Size = -5;
            s.Marks.Add("x");
            Assert.Equal(5, s.Size);
            Assert.Equal(new[] { "X" }, s.Marks);
        }

        [Fact]
        public void ExportedGetTunerPassesAnotherOwnerOn()
        {
            var source = new Gauge { Level = 4 };
            Assert.Equal(4, new Gauge { Source = source }.Level);
        }

        [Fact]
        public void MethodActionsForInterfaceOrBaseClassDispatchOnRuntimeType()
        {
            var r = new Ruler();
            Assert.NotNull(Ruler.Measure1);
            Assert.Equal(30, ActionManager.GetAction<IMethodCallAction<IRuler, int, int>>("Measure").Execute(new Pair<IRuler, int>(r, 3)));
            Assert.Equal(40, ActionManager.GetAction<IMethodCallAction<RulerBase, int, int>>("Measure").Execute(new Pair<RulerBase, int>(r, 4)));
        }
    }
}
