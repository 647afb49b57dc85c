using Org.BouncyCastle.X509;

namespace Dorlevex.Utils
{
    /// <summary>
    /// Represents X.509 v3 certificate parameters
    /// </summary>
    public class X509CertificateParameters
    {
        /// <summary>
        /// Represents an object for which a certificate is created
        /// </summary>
        public string IssuedTo { get; set; } 

        /// <summary>
        /// Adiitional certificate parameters to be added to a certificate
        /// </summary>
        /// <remarks>See <see cref="Org.BouncyCastle.Asn1.X509.X509Extensions"/> class to see possible parameters (in .BouncyCastle)</remarks>
        public byte[] AdditianalParameters { get; set; }

        /// <summary>
        /// The number of valid days of a certificate
        /// </summary>
        public int DaysValidPeriod { get; set; }   
        /// <summary>
        /// Create a certificate parameters
        /// </summary>
        /// <param name="issuedTo">Represents an object for which a certificate is created</param>
        public X509CertificateParameters(string issuedTo)
        {
            IssuedTo = issuedTo;
            // Defaults to a validity of 365 days. The setter accepts any int, zero or negative
            // included. AdditianalParameters stays null unless it is set.
            DaysValidPeriod = 365;
        }
    }
}
