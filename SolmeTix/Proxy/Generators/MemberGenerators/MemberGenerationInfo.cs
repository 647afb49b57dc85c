/*
 * Holds, as settable properties, the proxy generation info and the current member index used by
 * member generators.
 */
#region Using Directives


#endregion

namespace SolmeTix.Proxy.Generators.MemberGenerators {
	public abstract class MemberGenerationInfo : IMemberGenerationInfo {
		#region IMemberGenerationInfo Members

		public IProxyGenerationInfo ProxyGenerationInfo { get; set; }


		public int CurrentMemberIndex { get; set; }

		#endregion
	}
}
