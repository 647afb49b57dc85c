/*
 * Executable action that adds a Name and an ExecuteCore method from ARGS to RESULT.
 */
namespace SolmeTix.Actions.CustomActions
{
    public interface ICustomAction<ARGS, RESULT> 
        : IExecutableAction<ARGS, RESULT>
    {
        RESULT ExecuteCore(ARGS args); 

        string Name { get; }
    }

    
}
