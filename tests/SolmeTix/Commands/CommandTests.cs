using System;
using System.Collections.Generic;
using System.Reflection;
using SolmeTix;
using SolmeTix.Commands;
using Xunit;

namespace Tests.SolmeTix.Commands
{
    [Collection(SolmeTixCollection.Name)]
    public class CommandTests
    {
        /// <summary>
        /// Runs the test with CommandManager.Current set to the given manager and puts the
        /// previous provider back afterwards (other areas record undo commands on Current).
        /// </summary>
        static void With(ICommandManager manager, Action test)
        {
            var field = typeof(CommandManager).GetField("_getCommandManager", BindingFlags.NonPublic | BindingFlags.Static);
            var saved = (Func<ICommandManager>)field.GetValue(null);
            CommandManager.SetProvider(() => manager);
            try { test(); }
            finally { CommandManager.SetProvider(saved); }
        }

        static void WithNew(Action test, int limit = 1000)
        {
            With(new DefaultCommandManager(() => new LimitedUndoRedoStack(limit)), test);
        }

        static void Add(List<string> list, string item)
        {
            CommandManager.Execute(() => list.Add(item), () => list.Remove(item));
        }

        [Fact]
        public void CurrentExecutesUndoesAndRedoes()
        {
            Assert.IsType<DefaultCommandManager>(CommandManager.Current);
            var x = 0;
            CommandManager.ExecuteCommand(new DynamicCommand(() => x = 1, () => x = 0));
            Assert.True(CommandManager.CanUndo);
            CommandManager.Undo();
            Assert.Equal(0, x);
            Assert.True(CommandManager.CanRedo);
            CommandManager.Redo();
            Assert.Equal(1, x);

            // a ConditionalCommand whose do returned false skips its undo
            CommandManager.Execute(() => x = 2, () => x = 1);
            CommandManager.Execute(() => { x = 3; return false; }, () => x = 99);
            CommandManager.Undo();
            Assert.Equal(3, x);
            CommandManager.Undo();
            Assert.Equal(1, x);
        }

        [Fact]
        public void UndoOrRedoOnEmptyStackThrows()
        {
            WithNew(() =>
            {
                Assert.Throws<EmptyUndoRedoStackException>(() => CommandManager.Undo());
                Assert.Throws<EmptyUndoRedoStackException>(() => CommandManager.Redo());
            });
        }

        [Fact]
        public void TransactionIsOneStepAndRollbackUndoesIt()
        {
            WithNew(() =>
            {
                var list = new List<string>();
                CommandManager.BeginTransaction();
                Add(list, "a");
                Add(list, "b");
                CommandManager.CommitTransaction();
                CommandManager.BeginTransaction();
                CommandManager.CommitTransaction();

                CommandManager.Undo();
                Assert.Empty(list);
                Assert.False(CommandManager.CanUndo);
                CommandManager.Redo();
                Assert.Equal(new[] { "a", "b" }, list);

                CommandManager.BeginTransaction();
                Add(list, "c");
                CommandManager.RollbackTransaction();
                Assert.Equal(new[] { "a", "b" }, list);
                Assert.False(CommandManager.Current.InTransaction);
                Assert.Throws<TransactionAbsentException>(() => CommandManager.CommitTransaction());
            });
        }

        /// <summary>
        /// Rollback undoes c, b, a; b's undo fails once.
        /// </summary>
        static List<string> RollbackWithFailingUndo(Action<UndoExceptionHandler> onException)
        {
            var list = new List<string>();
            var failed = false;
            CommandManager.BeginTransaction();
            Add(list, "a");
            CommandManager.Execute(() => list.Add("b"), () =>
            {
                if (!failed) { failed = true; throw new InvalidOperationException("b"); }
                list.Remove("b");
            });
            Add(list, "c");
            if (onException == null)
                CommandManager.RollbackTransaction();
            else
                CommandManager.RollbackTransaction(onException);
            return list;
        }

        [Theory]
        [InlineData("skip", "b")]
        [InlineData("retry", "")]
        [InlineData("abort", "a,b")]
        public void RollbackHandlerDecidesOnFailingUndo(string choice, string left)
        {
            WithNew(() =>
            {
                var list = RollbackWithFailingUndo(h =>
                {
                    Assert.Equal("b", h.Exception.Message);
                    if (choice == "skip") h.SkipAndContinue(null);
                    else if (choice == "retry") h.Retry(x => x.Throw());
                    else h.Abort();
                });
                Assert.Equal(left, string.Join(",", list));
                Assert.False(CommandManager.Current.InTransaction);
            });
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FailingUndoThrownFromRollbackClosesTransaction(bool handler)
        {
            WithNew(() =>
            {
                Assert.Throws<InvalidOperationException>(() => RollbackWithFailingUndo(handler ? h => h.Throw() : (Action<UndoExceptionHandler>)null));
                Assert.False(CommandManager.Current.InTransaction);
                Assert.Equal(0, CommandManager.CurrentNestingLevel);
            });
        }

        [Fact]
        public void NestedCommandsAndTransactionsUndoAsOne()
        {
            WithNew(() =>
            {
                var list = new List<string>();
                CommandManager.Execute(() => { list.Add("outer"); Add(list, "inner"); }, () => list.Remove("outer"));
                CommandManager.Undo();
                Assert.Empty(list);
                // an outer undo that takes the last item off runs after the nested undo
                CommandManager.Execute(() => { list.Add("outer"); Add(list, "inner"); }, () => list.RemoveAt(list.Count - 1));
                CommandManager.Undo();
                Assert.Empty(list);

                CommandManager.BeginTransaction();
                Add(list, "a");
                CommandManager.BeginTransaction();
                Add(list, "b");
                Assert.Equal(2, CommandManager.CurrentNestingLevel);
                CommandManager.CommitTransaction();
                CommandManager.CommitTransaction();
                CommandManager.Undo();
                Assert.Empty(list);
                Assert.False(CommandManager.CanUndo);
            });
        }

        [Fact]
        public void NestingBeyondMaxAndOpenTransactionInCommandAreRefused()
        {
            WithNew(() =>
            {
                var list = new List<string>();
                Assert.Throws<UncompletedTransactionException>(() =>
                    CommandManager.Execute(() => { CommandManager.BeginTransaction(); Add(list, "a"); }));
                Assert.Empty(list);
                Assert.Equal(0, CommandManager.CurrentNestingLevel);
                Assert.False(CommandManager.CanUndo);

                for (var i = 0; i < CommandManager.MaxNestingLevel; i++)
                    CommandManager.BeginTransaction();
                Assert.Throws<NestingLevelOverflowException>(() => CommandManager.BeginTransaction());
            });
        }

        [Fact]
        public void LimitedStackKeepsLimitAndUndoAfterNewCommand()
        {
            WithNew(() =>
            {
                var list = new List<string>();
                foreach (var item in new[] { "1", "2", "3", "4" })
                    Add(list, item);
                CommandManager.Undo();
                CommandManager.Undo();
                Add(list, "5");
                CommandManager.Undo();
                CommandManager.Undo();
                Assert.Equal(new[] { "1" }, list);
                Assert.False(CommandManager.CanUndo);
            }, 3);
        }

        [Fact]
        public void DisabledManagerRecordsNothing()
        {
            With(DisabledCommandManager.Instance, () =>
            {
                var x = 0;
                CommandManager.Execute(() => x = 1, () => x = 0);
                CommandManager.Undo();
                Assert.Equal(1, x);
                Assert.False(CommandManager.CanUndo);
            });
        }
    }
}
