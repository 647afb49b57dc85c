/*
 * Generates random passwords from a fixed 70-character alphabet of eight symbols, Latin letters in
 * both cases and digits. It also shifts password characters within that alphabet by a key, and
 * RSA-encrypts passwords with a certificate's key pair. ShufflePassword and ShufflePasswordBack
 * run Shuffle with opposite shift functions, so for the same key the second undoes the first.
 * EncryptPassword and DecryptPassword share a two-bytes-per-character encoding and must be given
 * the same certificate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Security;

namespace Dorlevex.Utils
{
    public class PasswordGenerator
    {
        /// <summary>
        /// Shuffle shifts indices into this list, so ShufflePasswordBack only reverses values
        /// shuffled with the same character order.
        /// </summary>
        private readonly List<char> _charSet;

        public PasswordGenerator()
        {
            _charSet = new List<char> {'!', '~', '#', '*', '@', '-', '+', '='};
            for (var i = 'a'; i <= 'z'; i++)
                _charSet.Add(i);

            for (var i = 'A'; i <= 'Z'; i++)
                _charSet.Add(i);

            for (var i = '0'; i <= '9'; i++)
                _charSet.Add(i);
        }

        public string GeneratePassword(int len, byte[] seed, byte[] entropy)
        {
            // SecureRandom seeded with seed picks indices into entropy; each character takes four
            // entropy bytes read as a UInt32 and reduced modulo 70.
            var random = new SecureRandom(seed);
            var buf = new char[len];
            var randomBytes = new byte[4];
            for (var i = 0; i < len; i++)
            {
                for (var j = 0; j < 4; j++)
                {
                    var rnd = random.Next(entropy.Length);
                    randomBytes[j] = entropy[rnd];
                }

                var charIndex = BitConverter.ToUInt32(randomBytes, 0);
                charIndex %= (uint) _charSet.Count;

                buf[i] = _charSet[(int) charIndex];
            }

            return new string(buf);
        }

        public string ShufflePassword(string password, string shuffleKey)
        {
            // With 70 characters, index 10 and step 65 give (10+65)%70 = 5.
            return Shuffle(password, shuffleKey, (idx, rnd) => (idx + rnd)%_charSet.Count);
        }

        public string ShufflePasswordBack(string password, string shuffleKey)
        {
            return Shuffle(password, shuffleKey,
                           (idx, rnd) =>
                               {
                                   // Undoes the forward shift: index 5 and step 65 give -60, which
                                   // wraps to 70-60 = 10.
                                   var random = idx - rnd;
                                   if (random < 0)
                                       random = _charSet.Count + random;

                                   return random;
                               });
        }

        private string Shuffle(string password, string shuffleKey, Func<int, int, int> shuffleAlg)
        {
            if (String.IsNullOrEmpty(password) || String.IsNullOrEmpty(shuffleKey))
                return password;

            // Each key character becomes one byte by XOR-ing the two bytes of its UTF-16 code,
            // e.g. 'A' gives 0x41 ^ 0x00 = 65.
            var keyBytes = shuffleKey.Select(BitConverter.GetBytes)
                                     .Select(arr => arr.Aggregate((byte) 0, (aggr, val) => (byte) (aggr ^ val)))
                                     .ToArray();

            var shuffleSteps = new int[password.Length];
            var keyIndex = 0;

            // Key bytes repeat cyclically over the password length, each reduced below 70.
            for (var i = 0; i < shuffleSteps.Length; i++)
            {
                if (keyIndex == keyBytes.Length)
                    keyIndex = 0;

                shuffleSteps[i] = keyBytes[keyIndex]%_charSet.Count;

                keyIndex++;
            }

            var buf = new char[password.Length];
            var pwdPos = 0;

            foreach (var chr in password)
            {
                var idx = _charSet.IndexOf(chr);
                // Characters outside the alphabet are copied unchanged at their position.
                if (idx < 0)
                {
                    buf[pwdPos] = chr;
                }
                else
                {
                    idx = shuffleAlg(idx, shuffleSteps[pwdPos]);
                    buf[pwdPos] = _charSet[idx];
                }

                pwdPos++;
            }

            return new string(buf);
        }

        public static byte[] EncryptPassword(string password, X509Certificate2 certificate)
        {
            if (password == null)
                return null;

            // Copies the certificate's full private key into a new provider through XML, so the
            // certificate must carry an exportable private key.
            var xmlPrivateKey = certificate.PrivateKey.ToXmlString(true);

            var rsaProvider = new RSACryptoServiceProvider(certificate.PrivateKey.KeySize);
            rsaProvider.FromXmlString(xmlPrivateKey);

            // Each character becomes two bytes via BitConverter; false selects PKCS#1 v1.5 padding
            // instead of OAEP.
            var passwordBytes = password.SelectMany(BitConverter.GetBytes).ToArray();
            return rsaProvider.Encrypt(passwordBytes, false);
        }

        public static string DecryptPassword(byte[] password, X509Certificate2 certificate)
        {
            if (password == null)
                return null;

            var xmlPrivateKey = certificate.PrivateKey.ToXmlString(true);

            var rsaProvider = new RSACryptoServiceProvider(certificate.PrivateKey.KeySize);
            rsaProvider.FromXmlString(xmlPrivateKey);

            var passwordBytes = rsaProvider.Decrypt(password, false);
            // Rebuilds characters from consecutive byte pairs, mirroring the encoding in
            // EncryptPassword.
            var s = new char[passwordBytes.Length/2];

            for (var i = passwordBytes.Length/2 - 1; i >= 0; i--)
            {
                s[i] = BitConverter.ToChar(passwordBytes, 2*i);
            }

            return new string(s);
        }

        public string GeneratePassword(int length, char[] ignoredCharacters)
        {
            if (ignoredCharacters == null)
                throw new ArgumentException("ignoredCharacters");

            // Unseeded SecureRandom; a drawn character found in ignoredCharacters is discarded and
            // the same position is drawn again.
            var random = new SecureRandom();
            var buf = new char[length];

            for (var i = 0; i < length; i++)
            {
                var rand = random.Next(_charSet.Count);
                if (ignoredCharacters.Contains(_charSet[rand]))
                    i--;
                else
                    buf[i] = _charSet[rand];
            }

            return new string(buf);
        }
    }
}
