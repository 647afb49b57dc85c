/*
 * Per-member generation state that links back to the proxy info and tracks the current member
 * index.
 */
namespace SolmeTix.Proxy.Generators.MemberGenerators
{
    public interface IMemberGenerationInfo
    {
        IProxyGenerationInfo ProxyGenerationInfo { get; set; }
        int CurrentMemberIndex { get; set; }
    }
}
