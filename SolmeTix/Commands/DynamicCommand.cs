/*
 * Command built from delegates, where a null do or undo action becomes a shared no-op.
 */
using System;

namespace SolmeTix.Commands
{
	public class DynamicCommand : ICommand
	{
		readonly Action _do = _nop;
		readonly Action _undo = _nop;
		bool _canRedo = true;

		static Action _nop = () => { };

		/// <summary>
		/// The shorter constructors pass canRedo as false, and all constructors reach the
		/// three-argument one, so the true initializer is always replaced.
		/// </summary>
		public DynamicCommand(Action @do) : this(@do, _nop, false) { }
		public DynamicCommand(Action @do, Action undo) : this(@do, undo, false) { }

		public DynamicCommand(Action @do, Action undo, bool canRedo)
		{
			if (@do == null)
				@do = _nop;
			if (undo == null)
				undo = _nop;

			_do = @do;
			_undo = undo;
			_canRedo = canRedo;
		}

		public void Do()
		{
			_do();
		}

		public void Undo()
		{
			_undo();
		}

		public bool CanRedo
		{
			get { return _canRedo; }
		}
	}
}
