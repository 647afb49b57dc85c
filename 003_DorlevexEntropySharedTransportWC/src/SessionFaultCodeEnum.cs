namespace Dorlevex.Entropy.Shared.Transport.WCF
{
  public enum SessionFaultCodeEnum
  {
    Unspecified = 0,
    AccessDenied = 1,
    SessionIsAlreadyOpened = 2,
    SessionIsClosed = 3,
    CertificateRevoked = 4,
    IsLocked = 5
  }
}
