/*
 * Sends typed requests to a remote service over WCF and returns typed responses, and opens
 * sessions for that service. The first Communicate overload goes through a lazily created
 * transport client and a command pipeline, and both are kept and reused. The second builds a new
 * channel from a binding and config file on each call and wraps the message with a serializer
 * bound to an EntropySession, such as one returned by OpenSession. Both overloads serialize the
 * request by its TRequest type, tag it with the command name and the version "Installer", and
 * deserialize the reply by its TResponse type. Service faults are turned into client exceptions.
 */
using System;
using System.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Dorlevex.Entropy.Client.Transport.WCF;
using Dorlevex.Entropy.Client.Transport.WCF.ChannelFactories;
using Dorlevex.Entropy.Shared.Transport.WCF;
using Dorlevex.Utils;

namespace Dorlevex.Entropy.EPass.WebInstaller.Model
{
    public class WCFHelper
    {
        /// <summary>
        /// The certificate and proxy parameters set in the constructor are used by both the
        /// pipeline path and the session path.
        /// </summary>
        private ClientCertificateInfo _certificate;
        private CommandPipeline _pipeline;
        private WCFTransportClient _transport;
        private ClientProxyParameters _proxyParameters;

        public WCFHelper(ClientCertificateInfo certificate, ClientProxyParameters proxyParameters)
        {
            _certificate = certificate;
            _proxyParameters = proxyParameters;
        }

        /// <summary>
        /// The transport client is built on first access, with the certificate and proxy parameters
        /// applied once, and the same instance is returned afterwards.
        /// </summary>
        private WCFTransportClient Transport
        {
            get
            {
                if (_transport == null)
                {
                    _transport = new WCFTransportClient();
                    _transport.SetCertificate(_certificate);
                    _transport.SetProxyParameters(_proxyParameters);
                }
                return _transport;
            }
        }

        public TResponse Communicate<TRequest, TResponse>(string commandTypeName, TRequest request)
        {
            Logger.InfoFormatted("Begin communicate. Command name: '{0}'", commandTypeName);
            // The pipeline is created on the first call, wraps the shared Transport, and is reused
            // by later calls.
            if (_pipeline == null)
            {
                _pipeline = new CommandPipeline(Transport);
            }
            TResponse ret;
            try
            {
                var serializer = new DefaultSerializer(typeof (TRequest));
                var transportMessage = new TransportMessage
                    {
                        CommandID = commandTypeName, Version = "Installer", Request = serializer.Serialize(request)
                    };

                // Elapsed time is logged in seconds: for example, 2500 ms divided by 1000 is
                // logged as 2.5.
                var startTime = DateTime.Now;

                Logger.InfoFormatted("Begin CommandPipeline.PushBackAndWait. Command name: '{0}'.", commandTypeName);

                // The returned message replaces the outgoing one, and its Response and Version are
                // read below.
                transportMessage = _pipeline.PushBackAndWait(transportMessage);

                Logger.InfoFormatted("End CommandPipeline.PushBackAndWait ({1} s). Server version: {2}. Command name: '{0}'.",
                    commandTypeName, (DateTime.Now - startTime).TotalMilliseconds/1000, transportMessage.Version);

                // A second serializer is needed because the response is deserialized by TResponse,
                // not by the request type.
                serializer = new DefaultSerializer(typeof (TResponse));

                ret = (TResponse) serializer.Deserialize(transportMessage.Response);
            }
            catch (FaultException<VersionFault> ex)
            {
                // Only version faults are handled here, and every other exception propagates
                // unchanged.
                Logger.ErrorFormatted(ex.Detail.Message);

                // The fault is kept as the inner exception so its details are not lost.
                throw new ClientVersionException(ex.Detail.Message, ex);
            }
            finally
            {
                // The end of the exchange is logged whether the call succeeded or threw.
                Logger.InfoFormatted("End communicate. Command name: '{0}'", commandTypeName);
            }

            return ret;
        }

        /// <summary>
        /// This overload does not touch the pipeline or Transport, so it works without the lazily
        /// created transport client.
        /// </summary>
        public TResponse Communicate<TRequest, TResponse>(string commandTypeName, TRequest request, string binding, string configFile, EntropySession session)
        {
            Logger.InfoFormatted("Begin communicate. Command name: '{0}'", commandTypeName);

            TResponse ret;
            try
            {
                var serializer = new DefaultSerializer(typeof(TRequest));
                var transportMessage = new TransportMessage
                {
                    CommandID = commandTypeName,
                    Version = "Installer",
                    Request = serializer.Serialize(request)
                };

                var startTime = DateTime.Now;

                Logger.InfoFormatted("Begin CommandPipeline.PushBackAndWait. Command name: '{0}'.", commandTypeName);

                // Proxy credentials are applied before the channel is created so that the new
                // channel uses them.
                WCFTransportClient.SetDefaultProxyCredentials(_proxyParameters);


                var channel = new CustomClientChannel<ICoreService>(binding, configFile);
                var service = channel.CreateChannel();

                // The session-bound serializer turns the whole transport message into the data
                // that Communicate2 sends and returns.
                var transportMessageSerializer = new TransportMessageSerializer(session);

                var data = transportMessageSerializer.SerializeMessage(transportMessage);

                data = service.Communicate2(data);
                
                transportMessage = transportMessageSerializer.DeserializeMessage(data);

                Logger.InfoFormatted("End CommandPipeline.PushBackAndWait ({1} s). Server version: {2}. Command name: '{0}'.",
                    commandTypeName, (DateTime.Now - startTime).TotalMilliseconds / 1000, transportMessage.Version);

                serializer = new DefaultSerializer(typeof(TResponse));

                ret = (TResponse)serializer.Deserialize(transportMessage.Response);
            }
            catch (FaultException<SessionFault> ex)
            {
                // AccessDenied becomes a SecurityException, and any other session fault code
                // becomes a generic Exception, in both cases without the original fault as inner
                // exception.
                switch (ex.Detail.FaultCode)
                {
                    case SessionFaultCodeEnum.AccessDenied:
                        throw new SecurityException("В доступе отказано.");
                    default:
                        throw new Exception("Ошибка сессии. Перезапустите приложение.");
                }
            }
            finally
            {
                Logger.InfoFormatted("End communicate. Command name: '{0}'", commandTypeName);
            }

            return ret;
        }

        public EntropySession OpenSession(string binding, string configFile)
        {
            try
            {
                WCFTransportClient.SetDefaultProxyCredentials(_proxyParameters);


                var channel = new CustomClientChannel<ICoreService>(binding, configFile);
                var service = channel.CreateChannel();
                
                var clientCert = _certificate;

                // The helper builds the session request from the client certificate and later
                // parses the server's reply into the session.
                var sessionHelper = new SessionHelper(clientCert);

                var sessionRequestMessageSerialized = sessionHelper.CreateSessionRequestMessage();

                // The server's reply overwrites the request variable before it is deserialized.
                sessionRequestMessageSerialized = service.OpenSession(sessionRequestMessageSerialized);

                return sessionHelper.DeserializeSession(sessionRequestMessageSerialized);
            }
            catch (FaultException<SessionFault> ex)
            {
                switch (ex.Detail.FaultCode)
                {
                    case SessionFaultCodeEnum.AccessDenied:
                        throw new SecurityException("В доступе отказано.");
                    // For this code only, the server's own fault message is passed on to the
                    // caller.
                    case SessionFaultCodeEnum.CannotOpenAdditionalSession:
                        throw new SecurityException(ex.Detail.FaultMessage);
                    default:
                        throw new Exception("Ошибка сессии. Перезапустите приложение.");
                }
            }
            finally
            {
                // Logged whether the session opened or an exception escaped.
                Logger.InfoFormatted("End opening session.");
            }
        }

    }


    internal enum PipelineState
    {
        Stopped,
        Working,
        Waiting,
        Closing
    }
}
