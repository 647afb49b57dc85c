/*
 * One shared, stateless argument object; the private constructor makes Instance the only one.
 */
namespace SolmeTix.Events
{
  public sealed class EmptyArgs
  {
    private EmptyArgs() { }
    public static readonly EmptyArgs Instance = new EmptyArgs();
  }
}
