/*
 * Wraps a repository so that adds and removes run as undoable commands through the current command
 * manager, while Items and FindById read straight from the inner repository. Each command records
 * whether its operation succeeded, and Undo reverses only a successful one.
 */
using System.Linq;
using SolmeTix.Commands;
using SolmeTix.Utils;


namespace SolmeTix.Entities
{
    public class TransactionalRepository<ENTITY> : IRepository<ENTITY>
    {
        private IRepository<ENTITY> _inner;

        public TransactionalRepository(IRepository<ENTITY> inner)
        {
            Guard.Null(() => inner);

            _inner = inner;
        }

        public IQueryableEntities<ENTITY> Items
        {
            get { return _inner.Items; }
        }

        public bool Add(ENTITY entity)
        {
            var command = new Command(entity, _inner, false);
            CommandManager.Current.ExecuteCommand(command);

            // Do sets CanUndo from the inner repository's result; if Do has not run, it is still
            // false.
            return command.CanUndo;
        }

        public bool Remove(ENTITY entity)
        {
            var command = new Command(entity, _inner, true);
            CommandManager.Current.ExecuteCommand(command);

            return command.CanUndo;
        }

        public ENTITY FindById(object id)
        {
            return _inner.FindById(id);
        }

        public void Clear()
        {
            // ToArray takes a snapshot first, so the sequence is not enumerated while Remove
            // changes the repository; each entity is removed by its own command.
            foreach (var entity in _inner.Items.ToArray())
            {
                Remove(entity);
            }

        }

        private class Command : ICommand
        {
            private readonly IRepository<ENTITY> _repository;
            private readonly ENTITY _entity;
            /// <summary>
            /// Do writes it, Add and Remove return it as their result, and Undo clears it.
            /// </summary>
            public bool CanUndo;
            private readonly bool _isRemove;

            public Command(ENTITY entity, IRepository<ENTITY> repository, bool isRemove)
            {
                _entity = entity;
                _repository = repository;
                _isRemove = isRemove;
            }

            public void Do()
            {
                if (_isRemove)
                {
                    CanUndo = _repository.Remove(_entity);
                }
                else
                {
                    CanUndo = _repository.Add(_entity);
                }
            }

            public void Undo()
            {
                // A Do that reported failure is not reversed: if Remove returned false, Undo will
                // not add the entity back. Resetting CanUndo makes a second Undo do nothing.
                if (CanUndo)
                {
                    if (_isRemove)
                    {
                        _repository.Add(_entity);
                    } else
                    {
                        _repository.Remove(_entity);
                    }
                    CanUndo = false;
                }
            }

            public bool CanRedo
            {
                get { return true; }
            }
        }
    }
}
