using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using SolmeTix.Conventions;
using SolmeTix.Metadata;
using SolmeTix.Utils;
using Xunit;

namespace Tests.SolmeTix.Core
{
    public class CoreCfg { public readonly List<string> Log = new List<string>(); }
    public class CoreWideCfg : CoreCfg { }
    public class CoreReg { public readonly List<string> Log = new List<string>(); }
    public class CoreCfgConvention : Convention<CoreCfg> { public override void Apply(CoreCfg config) { config.Log.Add("conv"); } }
    public class CoreFluent : IFluentConfiguration
    {
        public void Apply(IConventionService service) { service.RegisterConvention<CoreCfg>(c => c.Log.Add("fluent"), -5); }
    }

    public class CoreMeta : Metadata<CoreMeta> { }
    [Export(typeof(MetadataParameter<CoreMeta>))]
    public class CoreParam : MetadataParameter<CoreMeta>
    {
        private string _value;
        public int Builds;
        public string Value { get { return _value; } set { CheckBuilded(); _value = value; } }
    }
    public class CoreParamConvention : Convention<CoreParam> { public override void Apply(CoreParam p) { p.Value = "built"; p.Builds++; } }

    public class CoreNode { public string Text; }
    [BuildPart] public class CoreLength : Factory<string, int>
    {
        public override string Context { get { return "Tests.SolmeTix.Core"; } }
        public override bool CanBuild(string arg) { return true; }
        public override int Build(string arg) { return arg.Length; }
    }
    [BuildPart] public class CoreFour : ContentBuilder, IContentBuilder<CoreNode, string, string, string>
    {
        public override string Context { get { return "Tests.SolmeTix.Core"; } }
        public bool CanBuild(CoreNode n, string a, string b, string c) { return true; }
        public void Build(CoreNode n, string a, string b, string c) { n.Text = a + b + c; }
    }
    public class CoreNodePart : BuildPart<CoreNode, string>
    {
        protected override bool CanBuild(CoreNode item, string arg) { return true; }
        protected override void Build(CoreNode item, string arg) { item.Text = "part:" + arg; }
    }
    /// <summary>Matches every item type, so it stands in the chain of a class and of its base types.</summary>
    public class CoreAnyPart<T> : BuildPart<T, int>
    {
        protected override bool CanBuild(T item, int arg) { return true; }
        protected override void Build(T item, int arg) { ((CoreNode)(object)item).Text += typeof(T).Name + ";"; }
    }
    public class CoreEcho : FactoryOld<string, string>
    {
        protected override bool CanBuild(string arg) { return true; }
        protected override string Build(string arg) { return "echo:" + arg; }
    }

    public class CoreLengthRule : ComparerRule<CoreNode>
    {
        public override string Context { get { return "Tests.SolmeTix.Core"; } }
        public override int? Compare(CoreNode x, CoreNode y) { return x.Text.Length == y.Text.Length ? (int?)null : x.Text.Length.CompareTo(y.Text.Length); }
    }

    public struct CorePoint { public readonly int X; public CorePoint(int x) { X = x; } }
    public class CoreWidget { public virtual string Name { get; set; } }
    [Flags] public enum CoreFlags { None = 0, A = 1, B = 2 }

    [Collection(SolmeTixCollection.Name)]
    public class BuildTests
    {
        [Fact]
        public void ConventionsRunByPriority()
        {
            foreach (var cfg in new[] { new CoreCfg(), new CoreWideCfg() })
            {
                Type<IConventionService>.GetInstance().ApllyTo(cfg);
                Assert.Equal(new[] { "fluent", "conv" }, cfg.Log);
            }
        }

        [Fact]
        public void ConventionMayRegisterAnotherWhileRunning()
        {
            var service = Type<IConventionService>.GetInstance();
            service.RegisterConvention<CoreReg>(c => service.RegisterConvention<CoreReg>(x => x.Log.Add("late"), 1), 0);
            service.ApllyTo(new CoreReg());
            var cfg = new CoreReg();
            service.ApllyTo(cfg);
            Assert.Contains("late", cfg.Log);
        }

        [Fact]
        public void MetadataParameterIsBuiltOnce()
        {
            var meta = new CoreMeta();
            var param = meta.GetParameter<CoreParam>();
            Assert.Same(param, meta.GetParameter<CoreParam>());
            Assert.Equal("built", param.Value);
            Assert.Equal(1, param.Builds);
            Assert.Throws<MetadataParameterAlreadyBuildedException>(() => param.Value = "again");
        }

        [Fact]
        public void ContentBuildersAndFactoriesRun()
        {
            Assert.Equal(4, ContentBuilderService.Create("Tests.SolmeTix.Core", typeof(int), "abcd"));
            var node = new CoreNode();
            ContentBuilderService.Build("Tests.SolmeTix.Core", node, "a", "b", "c");
            Assert.Equal("abc", node.Text);
            Assert.Contains(ContentBuilderService.GetOrderedBuilders("Tests.SolmeTix.Core"), b => b is CoreFour);
        }

        [Fact]
        public void BuilderChainProcessesAndBuilds()
        {
            var builder = Type<IBuilder>.GetInstance();
            builder.AddPart(typeof(CoreNodePart));
            builder.AddPart(new CoreEcho());
            var node = new CoreNode();
            builder.ProcessAll(node, "arg");
            Assert.Equal("part:arg", node.Text);
            Assert.Equal(new[] { "echo:x" }, builder.BuildAll<string>("x"));
            Assert.Throws<ArgumentException>(() => builder.ProcessAll(typeof(CoreNode), "no node", "arg"));
        }

        [Fact]
        public void BuilderRunsAPartOnceWhicheverTypeWasAskedFirst()
        {
            var builder = Type<IBuilder>.GetInstance();
            builder.AddPart(typeof(CoreAnyPart<>));
            builder.ProcessAll<object>(new CoreNode(), 1);
            var node = new CoreNode();
            builder.ProcessAll(node, 1);
            Assert.Equal("CoreNode;", node.Text);

            builder = Type<IBuilder>.GetInstance();
            builder.AddPart(typeof(CoreAnyPart<>));
            builder.ProcessAll(new CoreNode(), 1);
            node = new CoreNode();
            builder.ProcessAll<object>(node, 1);
            Assert.Equal("Object;", node.Text);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RuleComparerOrdersAndRefusesUncomparable(bool uncomparableEqual)
        {
            var comparer = ComplexComparer.CreateComparer<CoreNode>("Tests.SolmeTix.Core", uncomparableEqual, false);
            var nodes = new[] { "ccc", "a", "bb" }.Select(t => new CoreNode { Text = t });
            Assert.Equal(new[] { "a", "bb", "ccc" }, nodes.OrderBy(x => x, comparer).Select(x => x.Text));
            var x1 = new CoreNode { Text = "x" };
            var y1 = new CoreNode { Text = "y" };
            if (uncomparableEqual)
                Assert.Equal(0, comparer.Compare(x1, y1));
            else
                Assert.Equal("Non comparable items!", Assert.Throws<ArgumentException>(() => comparer.Compare(x1, y1)).Message);
        }

        [Fact]
        public void ActivationAndHelpersWork()
        {
            Assert.IsAssignableFrom<CoreWidget>(Type<CoreWidget>.Create.New());
            Assert.Equal("Name", Type<CoreWidget>.GetProperty(x => x.Name).Name);
            Assert.Equal("GetHashCode", Type<CoreWidget>.GetMethod(x => x.GetHashCode()).Name);
            Assert.NotEqual(CRC64Helper.GetCRC64("abc"), CRC64Helper.GetCRC64("abd"));
            var set = new OrderedSet<int> { 3, 1, 3, 2 };
            Assert.Equal(new[] { 3, 1, 2 }, set);
            Assert.Equal("1-2", "{0}-{1}".FormatWith(1, 2));
            Assert.Equal(new DateTime(2020, 4, 1), new DateTime(2020, 5, 17).CurrentQuarterStart());
            Assert.Equal(CoreFlags.A, (CoreFlags.A | CoreFlags.B).Remove(CoreFlags.B));
            Assert.Equal(0, new Dictionary<string, int>().FindOrDefault("k"));
            Expression<Func<int, bool>> gt0 = x => x > 0, lt9 = x => x < 9;
            Assert.False(gt0.And(lt9).Compile()(10));
            string p = null;
            Assert.Equal("p", Assert.Throws<ArgumentNullException>(() => Guard.Null(() => p)).ParamName);
        }

        [Fact]
        public void StructConstructorWithArgumentsBuilds()
        {
            Assert.Equal(5, ((CorePoint)ReflectionHelper.GetConstructor<int>(typeof(CorePoint))(5)).X);
        }
    }
}
