/*
 * Base for actions that expose a validator. Each instance gets one from
 * Type<IActionValidator>.GetInstance() when constructed, and subclasses may replace it through the
 * protected setter.
 */
using System;
using SolmeTix.Utils;

namespace SolmeTix.Actions
{
    public abstract class ValidatableAction : IAction
    {
        public ValidatableAction()
        {
            Validator = Type<IActionValidator>.GetInstance();
        }

        public virtual IActionValidator Validator
        {
            get;
            protected set;
        }

        #region IAction Members

        IActionValidator IAction.Validator
        {
            get { return Validator; }
        }

        #endregion
    }
}
