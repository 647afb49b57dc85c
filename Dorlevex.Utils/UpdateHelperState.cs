using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace Dorlevex.Utils
{
    public enum UpdateHelperState
    {
        Initialized,
        Faulted,
        NotInitialized
    }
}
