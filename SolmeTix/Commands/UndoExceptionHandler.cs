/*
 * Carries an exception raised during undo together with the delegates that decide what happens
 * next. Throw rethrows it, and Abort calls the abort delegate. SkipAndContinue and Retry pass a
 * callback to the skip or retry delegate, and that callback receives a handler if another
 * exception occurs. Only code in the same assembly can build one.
 */
using System;

namespace SolmeTix.Commands
{
    public class UndoExceptionHandler
    {
        #region Fields

        Exception _ex;
        Action<Action<UndoExceptionHandler>> _skip;
        Action<Action<UndoExceptionHandler>> _retry;
        Action _abort;

        #endregion

        internal UndoExceptionHandler(
            Exception ex,
            Action<Action<UndoExceptionHandler>> skip,
            Action<Action<UndoExceptionHandler>> retry,
            Action abort)
        {
            _ex = ex;
            _skip = skip;
            _retry = retry;
            _abort = abort;

        }

        #region Properties

        public Exception Exception
        {
            get { return _ex; }
        }

        #endregion

        #region Methods

        public void Throw()
        {
            // Throwing _ex with "throw _ex" resets its stack trace to start from this method.
            throw _ex;
        }

        public void SkipAndContinue(Action<UndoExceptionHandler> onException)
        {
            _skip(onException);
        }

        public void Retry(Action<UndoExceptionHandler> onException)
        {
            _retry(onException);
        }
        
        public void Abort()
        {
            _abort();
        }

        #endregion
    }
}
