// Replacement for the Entropy application server, which is not in this code base (stubs/).
// ICoreService (OpenSession, Communicate2) over WCF on 127.0.0.1, built from the project's own classes,
// answering GetFileListCommand and DownloadFileCommand for the folder it serves; the folder's binary\
// files also over plain HTTP.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Threading;
using Dorlevex.Entropy.EPass.WebInstaller.Model;
using Dorlevex.Entropy.Shared.Transport.WCF;
using Dorlevex.Utils;
using MessageHeader = Dorlevex.Entropy.Shared.Transport.WCF.MessageHeader;

namespace Dorlevex.Entropy.Stubs
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class EntropyServer : ICoreService
    {
        private const string CommandNamespace = "Dorlevex.Entropy.Shared.Core.Commands.";
        private static readonly RandomNumberGenerator Rng = RandomNumberGenerator.Create();
        private readonly ConcurrentDictionary<Guid, byte[]> _sessions = new ConcurrentDictionary<Guid, byte[]>();
        private readonly string _folder;
        private ServiceHost _host;
        private HttpListener _listener;

        public EntropyServer(string folder, int port, int httpPort)
        {
            _folder = folder;
            Address = $"http://127.0.0.1:{port}/CoreService";
            WsAddress = $"http://127.0.0.1:{port}/ws/CoreService";
            HttpAddress = $"http://127.0.0.1:{httpPort}/";
        }

        /// <summary>ICoreService over basicHttpBinding.</summary>
        public string Address { get; }

        /// <summary>ICoreService over wsHttpBinding, security None.</summary>
        public string WsAddress { get; }

        /// <summary>Base address of the binary\ files.</summary>
        public string HttpAddress { get; }

        public void Start()
        {
            _host = new ServiceHost(this);
            _host.AddServiceEndpoint(typeof(ICoreService), new BasicHttpBinding(), Address);
            _host.AddServiceEndpoint(typeof(ICoreService), new WSHttpBinding(SecurityMode.None), WsAddress);
            _host.Open();
            _listener = new HttpListener();
            _listener.Prefixes.Add(HttpAddress);
            _listener.Start();
            new Thread(ServeFiles) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
            _host.Close();
        }

        /// <summary>Forgets all sessions, as a restarted server would.</summary>
        public void CloseSessions()
        {
            _sessions.Clear();
        }

        public byte[] OpenSession(byte[] message)
        {
            var request = MessageHeader.ReadFrom(message);
            var certificate = X509Helper.ReadExchangeCertificate(new MemoryStream(message, request.Offset, request.DataLength));

            // Raw RSA drops leading zero bytes, so the GUID must not start with one.
            Guid id;
            do id = Guid.NewGuid(); while (id.ToByteArray()[0] == 0);
            var key = new byte[32];
            Rng.GetBytes(key);
            _sessions[id] = key;
            var encrypted = X509Helper.Encrypt(id.ToByteArray().Concat(key).Concat(new byte[] { 0xFF }).ToArray(), certificate);

            var random = new byte[32];
            Rng.GetBytes(random);
            var header = new MessageHeader(3) { MessageType = (ushort)MessageType.OpenSession, AdditionalHeader = new byte[16], DataLength = random.Length + encrypted.Length };
            Buffer.BlockCopy(new[] { 0, random.Length, random.Length, encrypted.Length }, 0, header.AdditionalHeader, 0, 16);
            header.Offset = header.Size;
            using (var ms = new MemoryStream())
            {
                header.WriteTo(ms);
                ms.Write(random, 0, random.Length);
                ms.Write(encrypted, 0, encrypted.Length);
                return ms.ToArray();
            }
        }

        public byte[] Communicate2(byte[] message)
        {
            var header = MessageHeader.ReadFrom(message);
            byte[] key = null;
            if (header.AdditionalHeader == null || header.AdditionalHeader.Length != 16 || !_sessions.TryGetValue(new Guid(header.AdditionalHeader), out key))
                throw new FaultException<SessionFault>(new SessionFault { FaultCode = SessionFaultCodeEnum.SessionIsClosed, FaultMessage = "Session is closed." }, "Session is closed.");

            var plain = AesHelper.Decrypt(key, message, header.Offset, header.DataLength);
            if (plain[0] != 0xBE || plain[1] != 0xAF)
                CommunicateFault.Throw("Сообщение повреждено.");
            var version = new TransportMessageVersion(3);
            var request = TransportMessage.FromStream(new MemoryStream(plain) { Position = 2 }, true, version);
            var reply = new TransportMessage { Version = "EntropyServer", CommandID = request.CommandID, Response = Execute(request) };

            using (var ms = new MemoryStream())
            using (var result = new MemoryStream())
            {
                ms.WriteByte(0xBE);
                ms.WriteByte(0xAF);
                reply.WriteToStream(ms, false, version);
                ms.Position = 0;
                header = new MessageHeader(3) { MessageType = (ushort)MessageType.Communicate2, AdditionalHeader = header.AdditionalHeader };
                header.Offset = header.Size;
                result.Position = header.Offset;
                header.DataLength = AesHelper.Encrypt(key, ms, result);
                result.Position = 0;
                header.WriteTo(result);
                return result.ToArray();
            }
        }

        private MemoryStream Execute(TransportMessage request)
        {
            var updateHelper = new UpdateHelper();
            updateHelper.LoadUpdateInfo(_folder);
            var files = updateHelper.GetFileList().ToDictionary(f => f.RelativeFilePath.Replace(Path.DirectorySeparatorChar, '\\'), f => f.Hash);

            if (request.CommandID == CommandNamespace + "GetFileListCommand")
                return new DefaultSerializer(typeof(string[])).Serialize(new[] { HttpAddress }.Concat(files.Select(f => f.Key + ":" + f.Value)).ToArray());

            if (request.CommandID == CommandNamespace + "DownloadFileCommand")
            {
                var name = (string)new DefaultSerializer(typeof(string)).Deserialize(request.Request);
                if (name == null || !files.ContainsKey(name))
                    CommunicateFault.Throw($"Файл {name} не найден.");
                return new MemoryStream(File.ReadAllBytes(Path.Combine(_folder, name.Replace('\\', Path.DirectorySeparatorChar))));
            }

            CommunicateFault.Throw($"Неизвестная команда {request.CommandID}.");
            return null;
        }

        private void ServeFiles()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                var path = Path.Combine(_folder, "binary", Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/')));
                if (File.Exists(path))
                {
                    var bytes = File.ReadAllBytes(path);
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }
    }
}
