/*
 * IWebProxy that routes every destination through one fixed host and port, never bypasses any
 * host, and carries whatever credentials are assigned to it.
 */
using System;
using System.Net;

namespace Dorlevex.Entropy.Client.Transport.WCF
{
    internal class MyProxy : IWebProxy
    {
        private readonly Uri _address;

        public MyProxy(string host, int port)
        {
            _address = new UriBuilder(host) { Port = port }.Uri;
        }

        public Uri GetProxy(Uri destination)
        {
            return _address;
        }

        public bool IsBypassed(Uri host)
        {
            return false;
        }

        public ICredentials Credentials { get; set; }
    }
}
