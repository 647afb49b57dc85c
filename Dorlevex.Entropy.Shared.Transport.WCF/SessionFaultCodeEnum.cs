/*
 * Lists session fault reasons, which SessionFault carries as their integer values.
 */
namespace Dorlevex.Entropy.Shared.Transport.WCF
{
  public enum SessionFaultCodeEnum
  {
    Unspecified = 0,
    AccessDenied = 1,
    SessionIsAlreadyOpened = 2,
    SessionIsClosed = 3,
    CertificateRevoked = 4,
    IsLocked = 5,
    Uncategorized = 6,
    VersionMismatch = 7,
    CannotOpenAdditionalSession = 8,
    NotFound = 9
  }
}
