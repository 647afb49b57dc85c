/*
 * Holds SMTP settings for outgoing mail and keeps them under a fixed key in the current user's
 * registry hive. The constructor can load stored values through ReadDefaults, and WriteDefaults
 * saves them as strings in the format ReadDefaults parses, so a saved set reloads unchanged.
 * Password is neither read nor written, so it must be set in code each time.
 */
using System;
using Microsoft.Win32;

namespace Dorlevex.Utils
{
    public class MailParameters
    {
        const string regKey = @"Software\Dorlevex\Entropy\Client\BillingMail";

        public MailParameters(bool readDefaults)
        {
            // Any exception while reading is swallowed, so values read before the failure stay set
            // and the rest keep their defaults (Port 25, UseSsl false).
            if (readDefaults)
            {
                try
                {
                    ReadDefaults();
                }
                catch
                {
                }
            }
        }

        private void ReadDefaults()
        {
            var settings = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regKey);
            // With no key yet, an empty key is created and only Host gets a fixed default; the
            // other properties keep their initial values.
            if (settings == null)
            {
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey(regKey);
                Host = "smtp.yandex.ru";
                return;
            }

            var val = settings.GetValue("Host");
            if (val != null)
                Host = val.ToString();
            val = settings.GetValue("FromAddress");
            if (val != null)
                FromAddress = val.ToString();
            val = settings.GetValue("Login");
            if (val != null)
                Login = val.ToString();
            val = settings.GetValue("Port");
            int port;
            // A missing or non-numeric Port value leaves the current port, 25 by default.
            if (val != null)
                if (int.TryParse(val.ToString(), out port))
                    Port = port;
            val = settings.GetValue("UseSsl");
            // Compares with true.ToString(), which is "True", so "true" or any other text gives
            // false.
            if (val != null)
                UseSsl = (val.ToString() == true.ToString());
        }

        public void WriteDefaults()
        {
            var settings = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regKey, true);
            // Opens the key writable and creates it if absent; null strings are stored as empty
            // strings, and Port and UseSsl as text such as "587" and "True".
            if (settings == null)
                settings = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(regKey);
            settings.SetValue("Host", Host ?? string.Empty, RegistryValueKind.String);
            settings.SetValue("FromAddress", FromAddress ?? string.Empty, RegistryValueKind.String);
            settings.SetValue("Login", Login ?? string.Empty, RegistryValueKind.String);
            settings.SetValue("Port", Port.ToString(), RegistryValueKind.String);
            settings.SetValue("UseSsl", UseSsl.ToString(), RegistryValueKind.String);
        }

        public string Host { get; set; }

        public string FromAddress { get; set; }

        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        public string Login { get; set; }

        public string Password { get; set; }

        public bool UseSsl { get; set; }

        private int _port = 25;//значение по умолчанию
    }
}
