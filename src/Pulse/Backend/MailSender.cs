using System.IO;
using System.Net.Mail;
using Pulse.Data;

namespace Pulse.Backend
{
    /// <summary>
    /// Sends e-mail through the SMTP settings of Web.config, writing each message into the mail folder Mail of the data folder.
    /// </summary>
    public static class MailSender
    {
        public static void Send(MailMessage message)
        {
            var folder = Path.Combine(Database.DataDirectory, "Mail");
            Directory.CreateDirectory(folder);
            using (var client = new SmtpClient())
            {
                client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                client.PickupDirectoryLocation = folder;
                client.Send(message);
            }
        }
    }
}
