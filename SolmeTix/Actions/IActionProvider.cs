/*
 * Internal MEF-exported provider that returns an action, or an extra action, by action type and
 * string key.
 */
using System;
using System.ComponentModel.Composition;

namespace SolmeTix.Actions
{
    [InheritedExport]    
    interface IActionProvider
    {
        IAction GetAction(Type actionType, string key);
        IAction GetExtraAction(Type actionType, string key);
        
        
    }
}
