/*
 * Owns the connection to the core service and the client's encrypted session with it.
 * SetCertificate and SetProxyParameters supply the inputs. Open applies the proxy settings
 * process-wide, may swap the configured net.tcp binding for plain HTTP through a proxy, and opens
 * the channel. Communicate then sends requests, opening a new session when none exists, when the
 * last one has been idle too long, or when the server reports it closed. Faults and transport
 * errors are logged and mostly rethrown as plain Exceptions with readable messages.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Net;
using Dorlevex.Utils;
using Dorlevex.Entropy.Shared.Transport.WCF;

namespace Dorlevex.Entropy.Client.Transport.WCF
{
    /// <summary>
    /// Клиент транспортного уровня.
    /// Позволяет отправлять и получать сообщения уровня приложения
    /// </summary>
    public class WCFTransportClient
    {
        private CoreServiceClient _coreServiceClient;
        private IClientChannel _clientChannel;

        private ClientCertificateInfo _certificate;
        /// <summary>
        /// Cached between calls and across Close and Open; it is replaced when it expires or when
        /// the server closes it.
        /// </summary>
        private EntropySession _currentSession;

        private ClientProxyParameters _proxyParams = new ClientProxyParameters();

        /// <summary>
        /// Reports Closed until Open has created the client, then mirrors that client's own state.
        /// </summary>
        public CommunicationState State
        {
            get { return _coreServiceClient == null ? CommunicationState.Closed : _coreServiceClient.State; }
        }

        /// <summary>
        /// Отправляет сообщение и ожидает получение ответа
        /// </summary>
        /// <param name="request">Отправляемое сообщение</param>
        public TransportMessage Communicate(TransportMessage request)
        {
            TransportMessage message = null;

            try
            {
                // A session unused for more than 9 minutes 50 seconds is dropped and a new one is
                // opened. LastActiveTime is set when a session is created and after each
                // successful exchange.
                var limitTime = new TimeSpan(0, 0, 9, 50);
                if (_currentSession != null)
                    if ((DateTime.Now - _currentSession.LastActiveTime).TotalMilliseconds > limitTime.TotalMilliseconds)
                        _currentSession = null;

                if (_currentSession == null)
                {
                    // SetCertificate and Open must have run first, because both the certificate
                    // and the service client are read here.
                    _currentSession = _coreServiceClient.OpenSession(_certificate.Certificate, _certificate.RsaPrivateKey);
                    Logger.NoticeFormatted("New session ID: {0}", _currentSession.SessionID);
                }

                // Allows two attempts. If the server says the session is closed, a new session is
                // opened and the request is sent once more; a second such fault rethrows the
                // stored fault.
                var count = 2;
                Exception exception = null;
                while (count > 0)
                {
                    try
                    {
                        message = _coreServiceClient.Communicate(request, _currentSession);
                        break;
                    }
                    catch (FaultException<SessionFault> ex)
                    {
                        if (ex.Detail != null && ex.Detail.FaultCode == SessionFaultCodeEnum.SessionIsClosed)
                        {
                            exception = ex;
                            count--;
                            Logger.InfoFormatted("Session were closed by server.");
                        }
                        else
                        {
                            // Any other session fault goes to the outer SessionFault handler
                            // below.
                            throw;
                        }
                    }

                    if (count > 0)
                    {
                        _currentSession = _coreServiceClient.OpenSession(_certificate.Certificate, _certificate.RsaPrivateKey);
                        Logger.NoticeFormatted("New session ID: {0}", _currentSession.SessionID);
                    }
                    else
                    {
                        // This goes to the outer SessionFault handler. That handler rethrows it
                        // unchanged because SessionIsClosed is neither Uncategorized nor
                        // VersionMismatch.
                        throw exception;
                    }
                }
            }
            catch (FaultException<CommunicateFault> ex)
            {
                // An exception thrown from a catch block is not caught by the later catches, so
                // this one reaches the caller directly. RethrowMessage decides whether the
                // server's text is shown as it is or with a prefix.
                var errorMessage = ex.Detail.RethrowMessage ? ex.Detail.Message : $"Server operation error: {ex.Detail.Message}";
                Logger.ErrorFormatted(errorMessage);
                throw new Exception(errorMessage);
            }
            catch (FaultException<SessionFault> ex)
            {
                // Reached by faults from OpenSession and by faults rethrown from the retry loop.
                // Detail may be null, so the log uses placeholders.
                Logger.ErrorFormatted("Unable to open a session. Reason: {0}. Message: {1}.", ex.Detail == null ? "unknown" : $"{ex.Detail.FaultCode}", ex.Detail == null || ex.Detail.FaultMessage == null ? "none" : ex.Detail.FaultMessage);
                Logger.LogWithInnerException(ex);
                if (ex.Detail != null)
                {
                    // The server's text replaces the fault only when it is non-empty and the code
                    // is either Uncategorized or not a defined enum value.
                    if (!string.IsNullOrEmpty(ex.Detail.FaultMessage) &&
                        (!Enum.IsDefined(typeof (SessionFaultCodeEnum), ex.Detail.FaultCode) ||
                        ex.Detail.FaultCode == SessionFaultCodeEnum.Uncategorized))
                    {
                        throw new Exception(ex.Detail.FaultMessage);
                    }

                    // A version mismatch always becomes a plain Exception carrying the server's
                    // message, even if that message is empty.
                    if (ex.Detail.FaultCode == SessionFaultCodeEnum.VersionMismatch)
                    {
                        throw new Exception(ex.Detail.FaultMessage);
                    }
                }
                throw;
            }
            catch (FaultException<VersionFault> ex)
            {
                Logger.WarnFormatted(
                    "Version mismatch. Client version={0}; Required version={1}; Server version={2}",
                    ex.Detail.ClientVersion, ex.Detail.RequiredClientVersion, ex.Detail.ServerVersion);
                // Version faults are logged with all three versions and passed on unchanged.
                throw;
            }
            catch (FaultException ex)
            {
                // Catches fault types not handled above; the details are logged, but only a
                // generic message is thrown.
                Logger.ErrorFormatted("{0} {1}", "Unknown server operation error.", ex);
                throw new Exception("Unknown server operation error.");
            }
            catch (Exception ex)
            {
                Logger.ErrorFormatted("Communication error.");
                Logger.LogWithInnerException(ex);
                // Any non-fault failure, such as a channel or timeout error, is wrapped with the
                // original kept as the inner exception.
                throw new Exception("Communication error.", ex);
            }

            return message;
        }

        /// <summary>
        /// Обработчик события открытия канала
        /// </summary>
        public event EventHandler OnOpened;

        /// <summary>
        /// Обработчик события закрытия канала
        /// </summary>
        public event EventHandler OnClosed;

        /// <summary>
        /// Обработчик события ошибки канала
        /// </summary>
        public event EventHandler OnFaulted;

        /// <summary>
        /// Открывает соединение с сервисом для приема и отправки сообщений
        /// </summary>
        /// <exception cref="Exception">Ошибка соединения с сервисом</exception>
        public void Open()
        {
            Logger.TraceFormatted("Open connection.");

            // Runs before the client is built, so WebRequest.DefaultWebProxy, which the HTTP
            // binding below uses, already carries the proxy and its credentials.
            SetDefaultProxyCredentials(_proxyParams);

            // Cleared first so that State reads Closed if building the new client fails.
            _coreServiceClient = null;

            try
            {
                _coreServiceClient = new CoreServiceClient();

                // The binding is swapped only when a proxy is on and either a specific proxy or
                // Windows credentials are requested; otherwise the configured binding is kept.
                if (_proxyParams.UseProxy && (_proxyParams.UseSpecifiedProxy || _proxyParams.UseWindowsCredentials))
                {
                    var binding = new BasicHttpBinding(BasicHttpSecurityMode.None);
                    // The configured endpoint must use NetTcpBinding. Its timeouts, size limit and
                    // reader quotas are copied so that the HTTP binding keeps the same limits.
                    var netTcpBinding = _coreServiceClient.Endpoint.Binding as NetTcpBinding;
                    if (netTcpBinding == null)
                        throw new Exception("There is no netTcpBinding.");

                    binding.UseDefaultWebProxy = true;
                    binding.BypassProxyOnLocal = false;
                    binding.SendTimeout = netTcpBinding.SendTimeout;
                    binding.ReceiveTimeout = netTcpBinding.ReceiveTimeout;
                    binding.MaxReceivedMessageSize = netTcpBinding.MaxReceivedMessageSize;
                    binding.ReaderQuotas = netTcpBinding.ReaderQuotas;

                    // Keeps the host and path but switches to http on port 80. For example, a
                    // net.tcp address on port 8000 becomes the same host and path over http on
                    // port 80.
                    var uriBuilder = new UriBuilder(_coreServiceClient.Endpoint.Address.Uri) { Port = 80, Scheme = "http" };
                    _coreServiceClient.Endpoint.ListenUri = uriBuilder.Uri;
                    _coreServiceClient.Endpoint.Address = new EndpointAddress(uriBuilder.Uri);
                    _coreServiceClient.Endpoint.Binding = binding;

                    // Expect100Continue is a process-wide ServicePointManager setting. It is
                    // turned off with Windows proxy authentication and turned on in every other
                    // case.
                    if (_proxyParams.UseWindowsCredentials)
                    {
                        binding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Windows;
                        ServicePointManager.Expect100Continue = false;
                    }
                    else
                    {
                        binding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Basic;
                        ServicePointManager.Expect100Continue = true;
                    }
                }
                else
                {
                    ServicePointManager.Expect100Continue = true;
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormatted("Connection configuration error. {0}", ex);
                throw new Exception("Connection configuration error.", ex);
            }

            if (_coreServiceClient == null)
            {
                throw new Exception("Connection configuration error.");
            }

            try
            {
                // Handlers are attached before Open so that the Opened event is forwarded to
                // OnOpened.
                _clientChannel = _coreServiceClient.InnerChannel;
                _clientChannel.Opened += OnChannelOpened;
                _clientChannel.Closed += OnChannelClosed;
                _clientChannel.Faulted += OnChannelFaulted;

                var opentime = DateTime.Now;
                Logger.InfoFormatted("Opening channel.");
                _clientChannel.Open();
                Logger.InfoFormatted("Channel is opened ({0} s)", (DateTime.Now - opentime).TotalMilliseconds/1000d);

                // Logs the reliable-session inactivity timeout only when the active binding
                // includes one.
                if (Logger.IsVerboseEnabled)
                {
                    var bindingElements = _coreServiceClient.Endpoint.Binding.CreateBindingElements();
                    var reliableSessionBindingElement = bindingElements.Find<ReliableSessionBindingElement>();
                    if (reliableSessionBindingElement != null)
                    {
                        Logger.VerboseFormatted("InactivityTimeout = {0}", reliableSessionBindingElement.InactivityTimeout);
                    }
                }
            }
            catch (EndpointNotFoundException ex)
            {
                // Each failure type is logged and mapped to a Russian user message, with the
                // original kept as the inner exception.
                Logger.ErrorFormatted("Cannot connect to host. {0}", ex);
                throw new Exception("Невозможно установить связь с сервером: адрес не найден.", ex);
            }
            catch (ProtocolException ex)
            {
                Logger.ErrorFormatted("Cannot connect to host. {0}", ex);
                throw new Exception("Невозможно установить связь с сервером: не поддерживается протокол.", ex);
            }
            catch (System.ServiceModel.Security.SecurityNegotiationException ex)
            {
                Logger.ErrorFormatted("Cannot connect to host. {0}", ex);
                throw new Exception("Невозможно установить связь с сервером: отказ в доступе.", ex);
            }
            catch (System.ServiceModel.Security.MessageSecurityException ex)
            {
                Logger.ErrorFormatted("Cannot connect to host. {0}", ex);
                // This call may throw its own clock-synchronization exception instead. Because
                // that exception is thrown inside this catch, it reaches the caller in place of
                // the access-denied one.
                ParseExceptionMessage(ex.Message);
                throw new Exception("Невозможно установить связь с сервером: отказ в доступе.", ex);
            }
            catch (Exception ex)
            {
                Logger.ErrorFormatted("Cannot connect to host. {0}", ex);
                throw new Exception("Невозможно установить связь с сервером.", ex);
            }
        }

        /// <summary>
        /// Changes process-wide proxy settings and does nothing unless a proxy is on and either a
        /// user name or Windows credentials are set. With Windows credentials no NetworkCredential
        /// is built, so null is assigned. A specific proxy replaces WebRequest.DefaultWebProxy with
        /// a MyProxy; otherwise only the credentials of the existing default proxy change.
        /// </summary>
        public static void SetDefaultProxyCredentials(ClientProxyParameters proxyParams)
        {
            if (proxyParams.UseProxy && (!string.IsNullOrEmpty(proxyParams.UserName) || proxyParams.UseWindowsCredentials))
            {
                NetworkCredential credential = null;
                if (!proxyParams.UseWindowsCredentials)
                {
                    credential = new NetworkCredential(proxyParams.UserName, proxyParams.Password, proxyParams.Domain ?? string.Empty);
                }
                if (proxyParams.UseSpecifiedProxy)
                {
                    var myProxy = new MyProxy(proxyParams.ProxyAddress, proxyParams.ProxyPort)
                    {
                        Credentials = credential
                    };

                    WebRequest.DefaultWebProxy = myProxy;
                }
                else
                {
                    WebRequest.DefaultWebProxy.Credentials = credential;
                }
            }
        }

        /// <summary>
        /// Turns a WCF timestamp message into a readable clock error, looking only at messages with
        /// this exact prefix. The first and second single-quoted values are taken as the server
        /// time and the local time, so text holding 'X' and then 'Y' gives X and Y. If a quote is
        /// missing or either value fails DateTime.TryParse, the method returns quietly and the
        /// caller throws its generic error.
        /// </summary>
        private static void ParseExceptionMessage(string message)
        {
            if (!message.StartsWith("The security timestamp is invalid because its creation time"))
            {
                return;
            }

            int ind = message.IndexOf('\'');
            if (ind < 0 || ind == message.Length - 1)
                return;

            int nextInd = message.IndexOf('\'', ind + 1);
            if (nextInd < 0 || ind == message.Length - 1)
                return;

            string startTimeStr = message.Substring(ind + 1, nextInd - ind - 1);

            ind = message.IndexOf('\'', nextInd + 1);
            if (ind < 0 || ind == message.Length - 1)
                return;

            nextInd = message.IndexOf('\'', ind + 1);
            if (nextInd < 0 || ind == message.Length - 1)
                return;

            string nowTimeStr = message.Substring(ind + 1, nextInd - ind - 1);

            DateTime startTime;
            DateTime nowTime;
            if (!DateTime.TryParse(startTimeStr, out startTime) || !DateTime.TryParse(nowTimeStr, out nowTime))
                return;

            throw new Exception($"Не удалось установить соединение с сервером из-за ошибки синхронизации. Время, установленное на сервере: {startTime}. Локальное время в момент ошибки: {nowTime}.");
        }


        /// <summary>
        /// Закрывает соединение с сервисом
        /// </summary>
        public void Close()
        {
            // Only the channel is released; the service client object and the cached session are
            // left as they are.
            if (_clientChannel != null)
            {
                // Close can throw on a faulted channel, in which case the channel is aborted.
                try
                {
                    _clientChannel.Close();
                }
                catch (CommunicationException)
                {
                    _clientChannel.Abort();
                }
                catch (TimeoutException)
                {
                    _clientChannel.Abort();
                }
                _clientChannel.Dispose();
                _clientChannel = null;
            }
        }

        /// <summary>
        /// Вызывает событие открытия соединения
        /// </summary>
        private void OnChannelOpened(object sender, EventArgs e)
        {
            // Forwards the event with the channel as sender; nothing is raised when no handler is
            // attached.
            OnOpened?.Invoke(sender, e);
        }

        /// <summary>
        /// Вызывает событие закрытия соединения
        /// </summary>
        private void OnChannelClosed(object sender, EventArgs e)
        {
            OnClosed?.Invoke(sender, e);
            Logger.InfoFormatted("Channel is closed.");
        }

        /// <summary>
        /// Вызывает событие ошибки соединения
        /// </summary>
        private void OnChannelFaulted(object sender, EventArgs e)
        {
            OnFaulted?.Invoke(sender, e);
        }

        public void SetCertificate(ClientCertificateInfo userCertificate)
        {
            // Read each time Communicate opens a session, so a change applies from the next new
            // session.
            _certificate = userCertificate;
        }

        public void SetProxyParameters(ClientProxyParameters proxyParams)
        {
            // Stored by reference and read only by Open, so changes take effect on the next Open.
            _proxyParams = proxyParams;
        }
    }
}
