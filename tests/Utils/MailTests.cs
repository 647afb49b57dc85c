using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Threading;
using Dorlevex.Utils;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class MailTests
    {
        [Fact]
        public void SendMailWithAttachmentReachesSmtpServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var box = Path.Combine(Path.GetTempPath(), "mailbox-" + Guid.NewGuid().ToString("N"));
            // SMTP sink from Debian's python3-aiosmtpd: stores each message as a file in a Maildir.
            var server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                string.Format("-m aiosmtpd -n -l 127.0.0.1:{0} -c aiosmtpd.handlers.Mailbox {1}", port, box)) { UseShellExecute = false });
            try
            {
                WaitForPort(port);
                var parameters = new MailParameters(false)
                    { Host = "127.0.0.1", Port = port, FromAddress = "billing@example.ru", Login = "billing", Password = "pw" };
                var content = new byte[] { 1, 2, 3, 250, 251, 252 };
                SmtpHelper.SendMail(parameters, "ivan@example.ru", "Счёт", "Счёт во вложении",
                    new[] { new Attachment(new MemoryStream(content), "invoice.bin") });

                var text = File.ReadAllText(Directory.GetFiles(Path.Combine(box, "new")).Single());
                Assert.Contains("ivan@example.ru", text);
                Assert.Contains("invoice.bin", text);
                Assert.Contains(Convert.ToBase64String(content), text);
            }
            finally
            {
                server.Kill();
                server.WaitForExit();
                if (Directory.Exists(box)) Directory.Delete(box, true);
            }
        }

        private static void WaitForPort(int port)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) return;
                }
                catch (SocketException)
                {
                    if (i == 100) throw;
                    Thread.Sleep(100);
                }
            }
        }

        [Theory]
        [InlineData("ivan.petrov@mail.ru", true)]
        [InlineData("ivan@[127.0.0.1]", true)]
        [InlineData("a@b", false)]
        [InlineData(" ", false)]
        public void IsValidEmail(string email, bool valid)
        {
            Assert.Equal(valid, SmtpHelper.IsValidEmail(email));
        }

        [Fact]
        public void MailParametersAreKeptInRegistry()
        {
            const string key = @"Software\Dorlevex\Entropy\Client\BillingMail";
            var existed = Registry.CurrentUser.OpenSubKey(key) != null;
            try
            {
                new MailParameters(false)
                    { Host = "127.0.0.1", Port = 2525, UseSsl = true, FromAddress = "billing@example.ru", Login = "billing" }
                    .WriteDefaults();
                var read = new MailParameters(true);
                Assert.Equal("127.0.0.1", read.Host);
                Assert.Equal(2525, read.Port);
                Assert.True(read.UseSsl);
                Assert.Equal("billing@example.ru", read.FromAddress);
                Assert.Equal("billing", read.Login);
            }
            finally
            {
                if (!existed) Registry.CurrentUser.DeleteSubKeyTree(key);
            }
        }
    }
}
