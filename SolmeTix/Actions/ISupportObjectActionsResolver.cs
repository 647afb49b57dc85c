/*
 * Tells whether a given Type supports object actions.
 */
using System;

namespace SolmeTix.Actions
{
    public interface ISupportObjectActionsResolver
    {
        bool IsSupportObjectActions(Type type);
    }

}
