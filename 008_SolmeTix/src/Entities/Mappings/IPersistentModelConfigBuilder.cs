namespace SolmeTix.Entities.Mappings
{
}
