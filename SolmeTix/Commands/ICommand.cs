/*
 * Undoable command with Do, Undo and a CanRedo flag.
 */
namespace SolmeTix.Commands
{
    public interface ICommand
    {
        void Do();
        void Undo();
        bool CanRedo { get; }
    }
}
