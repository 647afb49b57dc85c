/*
 * Looks up an action by its type and a string key.
 */
using System;

namespace SolmeTix.Actions
{
    public interface IActionManager
    {
        IAction GetAction(Type actionType, string key);
    }

    
}
