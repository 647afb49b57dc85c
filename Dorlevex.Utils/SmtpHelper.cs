/*
 * Sends a UTF-8 mail message through the SMTP server described by a MailParameters object, and
 * checks address strings against a regular expression.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;

namespace Dorlevex.Utils
{
    public class SmtpHelper
    {
        public static void SendMail(MailParameters parameters, string toAdress, string subject, string messageText,
                                    IEnumerable<Attachment> attachments = null)
        {
            var par = parameters;
            // Host, port, SSL flag and login credentials all come from parameters; the client is
            // disposed once sending ends.
            using (var smtp = new SmtpClient(par.Host, par.Port))
            {
                smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                smtp.EnableSsl = par.UseSsl;
                smtp.Credentials = new NetworkCredential(par.Login, par.Password);

                // MailAddress throws on a null or malformed address, so an unset FromAddress fails
                // here before any connection.
                var from = new MailAddress(par.FromAddress);
                var to = new MailAddress(toAdress);

                var message = new MailMessage(from, to)
                                  {
                                      Body = messageText,
                                      BodyEncoding = Encoding.UTF8,
                                      Subject = subject,
                                      SubjectEncoding = Encoding.UTF8
                                  };
                {
                    if (attachments != null)
                    {
                        foreach (var attachment in attachments)
                        {
                            message.Attachments.Add(attachment);
                        }
                    }
                    // Sends synchronously; a delivery failure surfaces as an exception to the
                    // caller.
                    smtp.Send(message);
                }
            }
        }

        public static bool IsValidEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;
            // Accepts word characters, hyphens and dots before the @, then dot-terminated labels
            // or a bracketed three-number prefix, ending in two to four letters or one to three
            // digits, ignoring case.
            const string pattern = @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";
            return new Regex(pattern, RegexOptions.IgnoreCase).IsMatch(email);
        }
    }
}
