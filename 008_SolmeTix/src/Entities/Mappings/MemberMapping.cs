using SolmeTix.Metadata.Filter;
using SolmeTix.Metadata;
using SolmeTix.Mapping.Ann;

namespace SolmeTix.Entities.Mappings
{
}
