using SolmeTix.Metadata;

namespace SolmeTix.Entities.Mappings
{
}
