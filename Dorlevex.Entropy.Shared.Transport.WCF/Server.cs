/*
 * Declares the service contract, in which OpenSession takes certificate bytes and Communicate2
 * takes a message as bytes, both replying with bytes. MessageType gives the two operations numeric
 * codes.
 */
using System.ServiceModel;

namespace Dorlevex.Entropy.Shared.Transport.WCF
{
  public enum MessageType : ushort
  {
    OpenSession = 1,
    Communicate2 = 2
  }

  [ServiceContract]
  public interface ICoreService
  {
    [OperationContract]
    [FaultContract(typeof(VersionFault))]
    [FaultContract(typeof(SessionFault))]
    [FaultContract(typeof(CommunicateFault))]
    byte[] Communicate2(byte[] message);

    [OperationContract]
    [FaultContract(typeof(SessionFault))]
    [FaultContract(typeof(CommunicateFault))]
    byte[] OpenSession(byte[] certificate);
  }
}
