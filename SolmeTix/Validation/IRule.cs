/*
 * Named validation rule that can be switched on or off.
 */
namespace SolmeTix.Validation
{
    public interface IRule : IValidatable
    {
        string Name { get; }
        bool Enabled { get; set; }
    }
}
