namespace Dorlevex.Entropy.Client.Transport.WCF
{
    public class ClientProxyParameters
    {
        private string _userName;
        private string _domain;
        /// <summary>
        /// Имя пользователя
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set
            {
                if (value == null)
                {
                    _userName = value;
                    return;
                }

                var i = value.IndexOfAny(new[] {'\\', '/'});
                // A separator at index 0 or at the end leaves the value whole, e.g. "\ivan" or
                // "corp\" is stored unchanged and Domain is not touched.
                if (i > 0)
                {
                    int remainingLength = value.Length - i - 1;
                    if (remainingLength > 0)
                    {
                        _userName = value.Substring(i + 1, remainingLength);
                        Domain = value.Substring(0, i);
                        return;
                    }
                }

                _userName = value;
            }
        }

        /// <summary>
        /// Домен пользователя
        /// </summary>
        public string Domain
        {
            get { return _domain; }
            set { _domain = value; }
        }

        /// <summary>
        /// Использовать прокси
        /// </summary>
        public bool UseProxy { get; set; }

        /// <summary>
        /// Пароль указанного пользователя
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Использовать указанный прокси-сервер
        /// </summary>
        public bool UseSpecifiedProxy { get; set; }

        /// <summary>
        /// Адрес прокси-сервера
        /// </summary>
        public string ProxyAddress { get; set; }

        /// <summary>
        /// Порт прокси-сервера
        /// </summary>
        public ushort ProxyPort { get; set; }

        /// <summary>
        /// Использовать учетную запись пользователя операционной системы для авторизации на прокси-сервере
        /// </summary>
        public bool UseWindowsCredentials { get; set; }
    }
}
