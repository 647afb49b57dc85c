using SolmeTix.Conventions;

namespace SolmeTix.Entities.Conventions
{
	/// <summary>
	/// Base class for maping conventions.
	/// </summary>
	/// <typeparam name="T">Type of object for which convention is applicable.</typeparam>
	public abstract class MappingConvention<T>: Convention<T>
	{
		/// <summary>
		/// Apply convention on specified object.
		/// </summary>
		/// <param name="ext">An object to apply convention on.</param>
		public abstract override void Apply(T ext);

		/// <summary>
		/// Get Priority of convention. 
		/// The conventions with the greatest priority are processed last.
		/// Conventions with equal priority applyed in unpredictable sequence.
		/// </summary>
		public override int Priority
		{
			get
			{
				// Mapping conventions sit 5 below the base priority, so they run before
				// conventions of the same base priority.
				return base.Priority - 5;
			}
		}
	}
}
