/*
 * Abstract base whose protected constructor lets only subclasses create instances.
 */
namespace SolmeTix.Aspects
{
	public abstract class SimpleStaticAspect<T>
	{
		protected SimpleStaticAspect()
		{
		}
	}
}
