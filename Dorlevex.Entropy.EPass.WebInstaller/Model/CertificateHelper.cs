/*
 * Loads a PKCS#12 store from a file with BouncyCastle's Pkcs12Store, given its path and password.
 * Missing files and load failures become exceptions whose messages name the path, and load
 * failures are logged first.
 */
using System;
using System.IO;
using SolmeTix.Utils;
using Org.BouncyCastle.Pkcs;
using Dorlevex.Utils;

namespace Dorlevex.Entropy.EPass.WebInstaller.Model
{
    public class CertificateHelper
    {
        public static Pkcs12Store TryLoadCertificate(string sertificatePath, string sertificatePassword)
        {
            // An empty or null path is rejected here, before the file-existence check.
            Guard.NullOrEmpty(() => sertificatePath);
            if (!File.Exists(sertificatePath))
            {
                throw new Exception(string.Format("Указанный сертификат ({0}) не существует.", sertificatePath));
            }

            Pkcs12Store store;

            try
            {
                using (Stream stream = new FileStream(sertificatePath, FileMode.Open, FileAccess.Read)) 
                {
                    store = new Pkcs12Store(stream, sertificatePassword.ToCharArray());
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormatted("Certificate loading error.");
                Logger.LogWithInnerException(ex);
                // Any failure while opening or parsing ends up as this one message, whether the
                // file is unreadable, corrupt or the password is wrong. The original exception is
                // kept as the inner exception.
                throw new Exception(string.Format("Ошибка загрузки сертификата. Указанный файл ({0}) повреждён или не является сертификатом, или неправильно указан пароль.", sertificatePath), ex);
            }
            return store;
        }
    }
}
