using SolmeTix.Actions;
using SolmeTix.Aggregation;
using SolmeTix.Annotations;
using SolmeTix.Entities;
using SolmeTix.Entities.SystemEvents;
using SolmeTix.Metadata;
using SolmeTix.Patterns.Decorator;
using SolmeTix.Utils;

namespace SolmeTix.Entities.Mappings
{
}
