/*
 * Turns each property assignment on a set-property action into an undoable command run through
 * CommandManager.Current. The interceptor reads the current value with a GetterLoader before the
 * set, wraps the arguments, that old value and the inner pipeline step in a Command, and hands it
 * to the command manager. The nested Command's Do runs the inner step and records its result in
 * CanUndo, while Undo replays the inner step with the old value.
 */
using System;
using System.ComponentModel.Composition;
using SolmeTix.Commands;

namespace SolmeTix.Actions.PropertyAccess
{
    public class ExecuteCommandByManagerSetPropertyTuner<TYPE, PROPERTY>
        : SetPropertyActionTuner<TYPE, PROPERTY>
    {
        protected override void Tune(ISetPropertyAction<TYPE, PROPERTY> action, IActionManager actionManager)
        {
            var interceptor = CreateInterceptor(action.PropertyName, actionManager);
            // CommandExecutionPriority places it below validation and skip-modification interceptors and above
            // collection adaptation.
            action.AddInterceptor(interceptor, Constants.InterceptorsPriority.CommandExecutionPriority);
        }

        /// <summary>
        /// The GetterLoader is built once here and captured by the returned lambda, so every
        /// interception reuses it.
        /// </summary>
        ActionInterceptor<SetPropertyActionArgs<TYPE, PROPERTY>, bool> CreateInterceptor(
            string propertyName, 
            IActionManager actionManager)
        {
            var getter = new GetterLoader<TYPE, PROPERTY>(propertyName, actionManager);

            return (args, inner) =>
            {
                var oldValue = getter.GetValue(args.Owner);
                var cmd = new Command(args, oldValue, inner);
                CommandManager.Current.ExecuteCommand(cmd);
                // The result is CanUndo, which holds the inner step's result only once Do has run;
                // before that it is false.
                return cmd.CanUndo;
            };
        }

        class Command : ICommand
        {
            readonly SetPropertyActionArgs<TYPE, PROPERTY> _args;
            readonly PROPERTY _oldValue;
            readonly Func<SetPropertyActionArgs<TYPE, PROPERTY>, bool> _inner;
            public bool CanUndo;

            public Command(SetPropertyActionArgs<TYPE, PROPERTY> args, PROPERTY oldValue, 
                Func<SetPropertyActionArgs<TYPE, PROPERTY>, bool> inner)
            {
                this._args = args;
                this._oldValue = oldValue;
                this._inner = inner;
            }

            public void Do()
            {
                CanUndo = _inner(_args);
            }

            /// <summary>
            /// Undo acts only after a successful Do, then clears CanUndo so a repeated Undo does
            /// nothing.
            /// </summary>
            public void Undo()
            {
                if (CanUndo)
                {
                    _inner(new SetPropertyActionArgs<TYPE, PROPERTY>(_args.Owner, _oldValue));
                    CanUndo = false;
                }
            }

            public bool CanRedo
            {
                get { return true; }
            }

            
        }
    }
}
