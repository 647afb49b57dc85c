/*
 * Event handler contract with an Initialize step. InheritedExport makes MEF export every
 * implementing type.
 */
using System.ComponentModel.Composition;

namespace SolmeTix.Events
{
    [InheritedExport]
    public interface IEventHandler
    {
        void Initialize();
    }
}
