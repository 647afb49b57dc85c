/*
 * Holds one session's identifier, its last activity time and its cipher key.
 */
using System;

namespace Dorlevex.Entropy.Shared.Transport.WCF
{
  public class EntropySession
  {
    public Guid SessionID { get; set; }
    public DateTime LastActiveTime { get; set; }
    public byte[] CipherKey { get; set; }
  }
}
