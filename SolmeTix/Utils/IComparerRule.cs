/*
 * Implementations are exported via MEF under this contract, each exposing a context string.
 */
using System.ComponentModel.Composition;
using System.Dynamic;

namespace SolmeTix.Utils
{
    [InheritedExport]
    interface IComparerRule
    {
        string Context { get; }
    }
}
