using System;

using SolmeTix.Conventions;
using SolmeTix.Metadata;
using SolmeTix.Utils;

namespace SolmeTix.Entities.Mappings
{
	/// <summary>
	/// This class represents mapper for <see cref="PersistentModelConfig"/>
	/// </summary>
	/// <remarks>
	/// You use a mapper instance via <see cref="FluentPersistentModel"/>.<see cref="FluentPersistentModel.Map"/> to define
	/// conventions for <see cref="PersistentModelConfig"/>.
	/// </remarks>
	public sealed class FluentPersistentModelMapper : FluentMapper<PersistentModelConfig>
	{
		/// <summary>
		/// Internal, so mappers are only obtained through FluentPersistentModel.Apply, which
		/// supplies the priority and service.
		/// </summary>
		internal FluentPersistentModelMapper( int priority, IConventionService service ) : base(priority, service) { }

		/// <exception cref="System.ArgumentNullException"><paramref name="convention"/> is null.</exception>
		public FluentPersistentModelMapper AddConvention<PARAM>(Action<PARAM> convention)
			where PARAM : MetadataParameter<PersistentModelConfig>
		{
			AddConventionCore<PARAM>(convention);
			return this;
		}
	}
}
