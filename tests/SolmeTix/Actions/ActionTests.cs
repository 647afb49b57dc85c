using System;
using System.Collections.Generic;
using System.Linq;
using SolmeTix;
using SolmeTix.Actions;
using SolmeTix.Actions.Collections;
using SolmeTix.Actions.Associations;
using SolmeTix.Actions.PropertyAccess;
using SolmeTix.Aspects;
using Xunit;

namespace Tests.SolmeTix.Actions
{
    public class Order
    {
        static readonly Property<Order, int> QtyProperty = new Property<Order, int>(o => o.qty, (o, v) => o.qty = v, "Qty");
        int qty;
        public int Qty { get { return QtyProperty.GetValue(this); } set { QtyProperty.SetValue(this, value); } }
        static readonly Property<Order, IList<Line>> LinesProperty = new Property<Order, IList<Line>>(o => o.lines, (o, v) => o.lines = v, "Lines");
        IList<Line> lines;
        [Association("OrderLines")]
        public IList<Line> Lines { get { return LinesProperty.GetValue(this); } set { LinesProperty.SetValue(this, value); } }
        static readonly Property<Order, ICollection<string>> TagsProperty = new Property<Order, ICollection<string>>(o => o.tags, (o, v) => o.tags = v, "Tags");
        ICollection<string> tags;
        public ICollection<string> Tags { get { return TagsProperty.GetValue(this); } set { TagsProperty.SetValue(this, value); } }
        static readonly Property<Order, IList<string>> NotesProperty = new Property<Order, IList<string>>(o => o.notes, (o, v) => o.notes = v, "Notes");
        IList<string> notes;
        public IList<string> Notes { get { return NotesProperty.GetValue(this); } set { NotesProperty.SetValue(this, value); } }
    }

    public class Line
    {
        static readonly Property<Line, Order> OrderProperty = new Property<Line, Order>(o => o.order, (o, v) => o.order = v, "Order");
        Order order;
        [Association("OrderLines")]
        public Order Order { get { return OrderProperty.GetValue(this); } set { OrderProperty.SetValue(this, value); } }
    }

    [Collection(SolmeTixCollection.Name)]
    public class ActionTests
    {
        [Fact]
        public void GetActionCachesOnePerTypeAndNameAndRefusesOpenGeneric()
        {
            var o = new Order();
            var a = ActionManager.Current.GetAction<ISetPropertyAction<Order, int>>("Qty");
            Assert.Same(a, ActionManager.GetAction<ISetPropertyAction<Order, int>>("Qty"));
            Assert.Throws<ArgumentException>(() => ActionManager.Current.GetAction(typeof(ISetPropertyAction<,>), "Qty"));
            Assert.Same(ActionManager.Current.GetAction(typeof(ISetPropertyAction<Order, int>), string.Empty),
                ActionManager.Current.GetAction(typeof(ISetPropertyAction<Order, int>), null));
        }

        [Fact]
        public void InterceptorsChangeValueAndUndo()
        {
            var o = new Order();
            var a = ActionManager.GetAction<ISetPropertyAction<Order, int>>("Qty");
            ActionInterceptor<SetPropertyActionArgs<Order, int>, bool> twice = (x, inner) => inner(new SetPropertyActionArgs<Order, int>(x.Owner, x.Value * 2));
            ActionInterceptor<SetPropertyActionArgs<Order, int>, bool> plus = (x, inner) => inner(new SetPropertyActionArgs<Order, int>(x.Owner, x.Value + 1));
            a.AddInterceptor(twice, 1);
            a.AddInterceptor(plus, 5);
            try
            {
                Assert.True(a.Execute(new SetPropertyActionArgs<Order, int>(o, 5)));
                Assert.Equal(12, o.Qty);
                Assert.False(a.Execute(new SetPropertyActionArgs<Order, int>(o, 12)));
                Assert.Throws<ArgumentNullException>(() => a.AddInterceptor(null, 0));
            }
            finally { a.RemoveInterceptor(twice); a.RemoveInterceptor(plus); }
            o.Qty = 3;
            CommandManager.Undo();
            Assert.Equal(12, o.Qty);
            CommandManager.Redo();
            Assert.Equal(3, o.Qty);
        }
    
        [Fact]
        public void CollectionsAreAggregatedAndNotifyAndUndo()
        {
            var o = new Order();
            Assert.IsType<AggregatedBag<string>>(o.Notes);
            Assert.IsType<AggregatedSet<string>>(o.Tags);
            Assert.IsType<AggregatedOrderedSet<Line>>(o.Lines);
            var events = new List<string>();
            ((INotifyCollectionChanged)o.Notes).CollectionChanged += (s, e) => events.Add(e.Action + ":" + e.Index);
            o.Notes.Add("a");
            o.Notes.Insert(0, "b");
            o.Notes.Remove("a");
            Assert.Equal(new[] { "Add:0", "Add:0", "Remove:1" }, events);
            Assert.Equal(new[] { "b" }, o.Notes);
            CommandManager.Undo();
            Assert.Equal(new[] { "b", "a" }, o.Notes);
            CommandManager.Undo();
            Assert.Equal(new[] { "a" }, o.Notes);
            CommandManager.Redo();
            Assert.Equal(new[] { "b", "a" }, o.Notes);
        }

        [Fact]
        public void AssociationEndsStayInSync()
        {
            var o = new Order();
            var l = new Line();
            o.Lines.Add(l);
            Assert.Same(o, l.Order);
            l.Order = null;
            Assert.Empty(o.Lines);
            l.Order = o;
            Assert.Same(l, o.Lines.Single());
        }
    }
}

namespace Tests.SolmeTix.Actions
{
    public class Hub
    {
        [Association("HubSpokes")] public IList<SpokeBase> Spokes { get; set; }
        [Association("Lost")] public Hub Lost { get; set; }
        [Association("Twice")] public Spoke Twice { get; set; }
    }

    public abstract class SpokeRoot { [Association("HubSpokes")] public abstract Hub Hub { get; set; } }
    public abstract class SpokeBase : SpokeRoot { [Association("HubSpokes")] public abstract override Hub Hub { get; set; } }

    public class Spoke : SpokeBase
    {
        public override Hub Hub { get; set; }
        [Association("Twice")] public Hub A { get; set; }
        [Association("Twice")] public Hub B { get; set; }
    }

    [Collection(SolmeTixCollection.Name)]
    public class AssociationTests
    {
        [Fact]
        public void EndRedeclaredOnAbstractChainFindsItsOppositeEnd()
        {
            var manager = ServiceLocator.Current.GetInstance<IAssociationManager>();
            Assert.Equal(typeof(Hub).GetProperty("Spokes"), manager.GetAssociatedProperty(typeof(Spoke).GetProperty("Hub")));
        }

        [Theory]
        [InlineData("Lost", "Association 'Lost' not found. Inspected type is 'Tests.SolmeTix.Actions.Hub'")]
        [InlineData("Twice", "Dublicate association 'Twice' exception. Inspected type is 'Tests.SolmeTix.Actions.Spoke'")]
        public void MissingOrDuplicateEndIsRefused(string property, string message)
        {
            var manager = ServiceLocator.Current.GetInstance<IAssociationManager>();
            Assert.Equal(message, Assert.Throws<Exception>(() => manager.GetAssociatedProperty(typeof(Hub).GetProperty(property))).Message);
        }
    }
}
