/*
 * Command whose undo runs only if a Do succeeded. Each Undo disarms itself, so a second Undo does
 * nothing until another Do succeeds.
 */
using System;

namespace SolmeTix.Commands
{
	public class ConditionalCommand : ICommand
	{
		readonly Func<bool> _do = null;
		readonly Action _undoIfSuccessfullDo = null;
		Action _undo = _nop;

		/// <summary>
		/// A null do counts as always succeeding, and a null undo becomes a no-op.
		/// </summary>
		public ConditionalCommand(Func<bool> @do, Action undo)
		{
			if (@do == null)
			{
				@do = () => true;
			}
			if (undo == null)
			{
				undo = _nop;
			}
			_do = @do;
			_undoIfSuccessfullDo = undo;
		}

		public void Do()
		{
			// When Do returns false, an undo armed by an earlier successful Do stays armed.
			if (_do())
			{
				_undo = _undoIfSuccessfullDo;
			}
		}

		public void Undo()
		{
			_undo();
			_undo = _nop;
		}

		public bool CanRedo
		{
			get { return true; }
		}

		static Action _nop = () => { };
	}
}
