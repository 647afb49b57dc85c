/*
 * Exports a static method under the contract name RootUndoRedoStack; it creates a
 * LimitedUndoRedoStack constructed with 1000.
 */
#region Using Directives

using System.ComponentModel.Composition;
using SolmeTix.Commands;

#endregion

namespace SolmeTix {
	public static class DefaultProviders {
		[Export("RootUndoRedoStack")]
		public static IUndoRedoStack CreateRootUndoRedoStack() {
			return new LimitedUndoRedoStack(1000);
		}
	}
}
