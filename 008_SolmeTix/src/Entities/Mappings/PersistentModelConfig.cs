using SolmeTix.Actions;
using SolmeTix.Entities;
using SolmeTix.Metadata;
using SolmeTix.Utils;

namespace SolmeTix.Entities.Mappings
{
}
