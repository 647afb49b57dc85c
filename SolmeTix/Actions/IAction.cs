/*
 * Base action contract exposing its validator; InheritedExport makes each implementing type a MEF
 * export under IAction.
 */
using System.ComponentModel.Composition;

namespace SolmeTix.Actions
{
    [InheritedExport]
    public interface IAction
    {
        IActionValidator Validator { get; }
    }

    
}
