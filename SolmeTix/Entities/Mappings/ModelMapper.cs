/*
 * Base for fluent model mappings. When applied, it hands the subclass's Map a ModelMappings bound
 * to the convention service and to Priority, which defaults to 100.
 */
#region Using Directives

using SolmeTix.Conventions;
using SolmeTix.Utils;

#endregion

namespace SolmeTix.Entities.Mappings {
	public abstract class ModelMapper : IFluentConfiguration {
		protected abstract void Map(ModelMappings mappings);

		protected virtual int Priority {
			get { return 100; }
		}

		#region IFluentConfiguration Members

		void IFluentConfiguration.Apply(IConventionService service) {
			Map(new ModelMappings(Priority, service));
		}

		#endregion
	}
}
