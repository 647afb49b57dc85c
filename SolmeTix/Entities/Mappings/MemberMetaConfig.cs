using SolmeTix.Metadata;
using SolmeTix.Utils;

namespace SolmeTix.Entities.Mappings
{
}
