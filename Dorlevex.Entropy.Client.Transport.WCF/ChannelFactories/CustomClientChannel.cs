using System;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;

namespace Dorlevex.Entropy.Client.Transport.WCF.ChannelFactories
{
    /// <summary>
    /// Фабрика каналов, берущая адрес и привязку конечной точки клиента из указанного файла конфигурации
    /// </summary>
    public class CustomClientChannel<T> : ChannelFactory<T>
    {
        private readonly string _configurationPath;

        public CustomClientChannel(string endpointConfigurationName, string configurationPath)
            : base(typeof(T))
        {
            _configurationPath = configurationPath;
            InitializeEndpoint(endpointConfigurationName, null);
        }

        /// <summary>
        /// Reads the named client endpoint and its binding from the file. wsHttpBinding elements are
        /// mapped by hand, because Mono cannot apply them from configuration.
        /// </summary>
        protected override void ApplyConfiguration(string configurationName)
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = _configurationPath };
            var config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            var serviceModel = ServiceModelSectionGroup.GetSectionGroup(config);

            var endpoint = serviceModel.Client.Endpoints.Cast<ChannelEndpointElement>().First(e => e.Name == configurationName);
            var bindings = serviceModel.Bindings[endpoint.Binding];
            var element = bindings.ConfiguredBindings.FirstOrDefault(b => b.Name == endpoint.BindingConfiguration);

            Binding binding;
            var wsHttpElement = element as WSHttpBindingElement;
            if (wsHttpElement != null)
            {
                var wsHttpBinding = new WSHttpBinding(wsHttpElement.Security.Mode, wsHttpElement.ReliableSession.Enabled)
                {
                    MaxReceivedMessageSize = wsHttpElement.MaxReceivedMessageSize
                };
                var quotas = wsHttpElement.ReaderQuotas;
                if (quotas.MaxArrayLength > 0)
                    wsHttpBinding.ReaderQuotas.MaxArrayLength = quotas.MaxArrayLength;
                if (quotas.MaxStringContentLength > 0)
                    wsHttpBinding.ReaderQuotas.MaxStringContentLength = quotas.MaxStringContentLength;
                if (quotas.MaxDepth > 0)
                    wsHttpBinding.ReaderQuotas.MaxDepth = quotas.MaxDepth;
                if (quotas.MaxBytesPerRead > 0)
                    wsHttpBinding.ReaderQuotas.MaxBytesPerRead = quotas.MaxBytesPerRead;
                if (quotas.MaxNameTableCharCount > 0)
                    wsHttpBinding.ReaderQuotas.MaxNameTableCharCount = quotas.MaxNameTableCharCount;
                binding = wsHttpBinding;
            }
            else
            {
                binding = (Binding)Activator.CreateInstance(bindings.BindingType);
                if (element != null)
                    element.ApplyConfiguration(binding);
            }

            Endpoint.Binding = binding;
            Endpoint.Address = new EndpointAddress(endpoint.Address);
        }
    }
}
