/*
 * Two proxy generation stages: abstract proxy and target proxy.
 */
namespace SolmeTix.Proxy.Generators
{
    public enum GenerationStage
    {
        AbstractProxy,
        TargetProxy
    }
}
