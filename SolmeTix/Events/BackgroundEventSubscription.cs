/*
 * Event subscription variant that hands each event's action to a BackgroundWorker instead of
 * running it on the raising thread.
 */
using System;
using System.ComponentModel;

namespace SolmeTix.Events
{
    class BackgroundEventSubscription<TYPE> : EventSubscription<TYPE>
    {
        public BackgroundEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference) 
            : base(actionReference, filterReference)
        { }

        /// <summary>
        /// Evaluates the action.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="argument">The argument.</param>
        public override void InvokeAction(Action<TYPE> action, TYPE argument)
        {
            // A new worker is made per call, so InvokeAction returns at once while the action runs
            // asynchronously; the argument goes in through RunWorkerAsync and comes back as
            // e.Argument.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += delegate(object sender, DoWorkEventArgs e)
            {
                action((TYPE)e.Argument);
            };
            worker.RunWorkerAsync(argument);
        }
    }
}
