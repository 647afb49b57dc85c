/*
 * Action for a named property together with its attributes; also declares ActionInterceptor, a
 * delegate given the arguments and the inner step as a Func.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace SolmeTix.Actions
{
    public interface IObjectPropertyAction : IAction
    {
        string PropertyName { get; }
        IEnumerable<Attribute> PropertyAttributes { get; }
        
    }

    public delegate RESULT ActionInterceptor<ARGS, RESULT>(ARGS actionArgs, Func<ARGS, RESULT> inner);
}
