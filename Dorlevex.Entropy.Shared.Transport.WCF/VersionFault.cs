/*
 * Carries a version fault with the client, server and required client versions, and Communicate2
 * declares it as one of its faults.
 */
using System.Runtime.Serialization;

namespace Dorlevex.Entropy.Shared.Transport.WCF
{
  [DataContract]
  public class VersionFault
  {
    [DataMember]
    public string Message { get; set; }

    [DataMember]
    public string ClientVersion { get; set; }

    [DataMember]
    public string ServerVersion { get; set; }

    [DataMember]
    public string RequiredClientVersion { get; set; }
  }
}
