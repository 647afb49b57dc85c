// Replacement for the Entropy application server, which is not in this code base (stubs/).
// Start: mono EntropyServer.exe <folder> <port> <httpPort>
using System;
using System.Threading;

namespace Dorlevex.Entropy.Stubs
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new EntropyServer(args[0], int.Parse(args[1]), int.Parse(args[2]));
            server.Start();
            Console.WriteLine("ICoreService: {0} (basicHttpBinding), {1} (wsHttpBinding, security None); files: {2}", server.Address, server.WsAddress, server.HttpAddress);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
