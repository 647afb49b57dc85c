using System;
using SolmeTix;
using SolmeTix.Actions;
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
        }

        [Fact]
        public void InterceptorsChangeValueAndUndo()
        {
            var o = new Order();
            var a = ActionManager.GetAction<ISetPropertyAction<Order, int>>("Qty");
            ActionInterceptor<SetPropertyActionArgs<Order, int>, bool> twice = (x, inner) => inner(new SetPropertyActionArgs<Order, int>(x.Owner, x.Value * 2));
            a.AddInterceptor(twice, 1);
            try
            {
                o.Qty = 5;
                Assert.Equal(10, o.Qty);
                CommandManager.Undo();
                Assert.Equal(0, o.Qty);
                CommandManager.Redo();
                Assert.Equal(10, o.Qty);
            }
            finally { a.RemoveInterceptor(twice); }
        }
    }
}
